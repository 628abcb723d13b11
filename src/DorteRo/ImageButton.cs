/*
 * Declares a Button subclass that holds per-state image sources (normal, mouse-over, pressed,
 * disabled, selected), an icon, two margins and a selection flag as WPF dependency properties, so
 * styles, templates and bindings can set and read them. Each property is registered once in a
 * static field and exposed through a CLR wrapper that only forwards to GetValue and SetValue.
 * Every change callback passed at registration has an empty body, so nothing in this class reacts
 * when a value changes; the values are only stored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DorteRo
{
    /// <summary>
    /// The constructor is empty and no member is overridden, so look and state handling come from
    /// the base Button and whatever style is applied to it.
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// These callback fields must stay above the DependencyProperty fields: static initializers
        /// run in textual order, so moving them below would pass null to the PropertyMetadata
        /// constructors and register the properties with no callback.
        /// </summary>
        private static PropertyChangedCallback NormalImageSourceChanged = delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        };

        private static PropertyChangedCallback OverImageSourceChanged = delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        };

        private static PropertyChangedCallback PressImageSourceChanged = delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        };

        private static PropertyChangedCallback DisableImageSourceChanged = delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        };

        private static PropertyChangedCallback SelectedImageSourceChanged = delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        };

        private static PropertyChangedCallback IconChanged = delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        };

        private static PropertyChangedCallback bSelectedChanged = delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        };

        private static PropertyChangedCallback ContentMarginChanged = delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        };


        /// <summary>
        /// The default is null with no coercion, so an unset state image reads back as null rather
        /// than falling back to NormalImageSource.
        /// </summary>
        public static readonly DependencyProperty NormalImageSourceProperty = DependencyProperty.Register("NormalImageSource",
            typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null, ImageButton.NormalImageSourceChanged));

        public static readonly DependencyProperty OverImageSourceProperty = DependencyProperty.Register("OverImageSource",
            typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null, ImageButton.OverImageSourceChanged));
         
        public static readonly DependencyProperty PressImageSourceProperty =
                  DependencyProperty.Register("PressImageSource",
                    typeof(ImageSource), 
                    typeof(ImageButton),
                    new PropertyMetadata(null, ImageButton.PressImageSourceChanged)
            );

        public static readonly DependencyProperty DisableImageSourceProperty =
                     DependencyProperty.Register("DisableImageSource",
                        typeof(ImageSource), 
                        typeof(ImageButton),
                        new PropertyMetadata(null, ImageButton.DisableImageSourceChanged)
                );

        public static readonly DependencyProperty SelectedImageSourceProperty =
            DependencyProperty.Register("SelectedImageSource",
                typeof(ImageSource),
                typeof(ImageButton),
                new PropertyMetadata(null, ImageButton.SelectedImageSourceChanged)
        );

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon",
            typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null, ImageButton.IconChanged));

        /// <summary>
        /// IconMargin is the only property registered without a change callback; its default is a
        /// Thickness of zero on all four sides.
        /// </summary>
        public static readonly DependencyProperty IconMarginProperty = DependencyProperty.Register("IconMargin",
            typeof(Thickness), typeof(ImageButton), new PropertyMetadata(new Thickness()));

        public static readonly DependencyProperty ContentMarginProperty = DependencyProperty.Register("ContentMargin",
            typeof(Thickness), typeof(ImageButton), new PropertyMetadata(new Thickness(), ImageButton.ContentMarginChanged));

        /// <summary>
        /// The wrapper casts GetValue straight to bool, which cannot fail here because the
        /// registered type is bool and the default is false, so the value is never null.
        /// </summary>
        public static readonly DependencyProperty bSelectedProperty = DependencyProperty.Register("bSelected",
            typeof(bool), typeof(ImageButton), new PropertyMetadata(false, ImageButton.bSelectedChanged));

        public ImageButton()
        {
        }

        public ImageSource NormalImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageButton.NormalImageSourceProperty);
            }
            set
            {
                // The log call runs only when code assigns NormalImageSource through this wrapper;
                // XAML attributes, bindings and style setters write through SetValue on the
                // dependency property and never reach this line.
                Logger.Log("+");
                SetValue(ImageButton.NormalImageSourceProperty, value);
            }
        }

        public ImageSource OverImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageButton.OverImageSourceProperty);
            }
            set
            {
                SetValue(ImageButton.OverImageSourceProperty, value);
            }
        }

        public ImageSource PressImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageButton.PressImageSourceProperty);
            }
            set
            {
                SetValue(ImageButton.PressImageSourceProperty, value);
            }
        }

        public ImageSource DisableImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageButton.DisableImageSourceProperty);
            }
            set
            {
                SetValue(ImageButton.DisableImageSourceProperty, value);
            }
        }

        public ImageSource SelectedImageSource
        {
            get
            {
                return (ImageSource)GetValue(SelectedImageSourceProperty);
            }
            set
            {
                SetValue(SelectedImageSourceProperty, value);
            }
        }

        public ImageSource Icon
        {
            get
            {
                return (ImageSource)GetValue(ImageButton.IconProperty);
            }
            set
            {
                SetValue(ImageButton.IconProperty, value);
            }
        }

        public Thickness IconMargin
        {
            get
            {
                return (Thickness)GetValue(ImageButton.IconMarginProperty);
            }
            set
            {
                SetValue(ImageButton.IconMarginProperty, value);
            }
        }

        public Thickness ContentMargin
        {
            get
            {
                return (Thickness)GetValue(ImageButton.ContentMarginProperty);
            }
            set
            {
                SetValue(ImageButton.ContentMarginProperty, value);
            }
        }

        /// <summary>
        /// The wrapper name must equal the string passed to Register, "bSelected", for XAML to map
        /// an attribute to this dependency property; renaming one without the other breaks that
        /// mapping.
        /// </summary>
        public bool bSelected
        {
            get
            {
                return (bool)GetValue(ImageButton.bSelectedProperty);
            }
            set
            {
                SetValue(ImageButton.bSelectedProperty, value);
            }
        }

    }
}
