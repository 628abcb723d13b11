/*
 * Code-behind class for the theme resource dictionary, with an empty constructor.
 */
using System.Windows;

namespace Rennora.Mobile.Tablet.Theme
{
    public partial class ThemeDictionary : ResourceDictionary
    {
        public ThemeDictionary()
        {
        }
    }
}
