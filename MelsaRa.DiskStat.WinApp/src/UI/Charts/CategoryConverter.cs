/*
 * Maps a file category to the colour and the display label that its chart entries use. Both
 * methods switch on the category's type, so a type without an arm of its own takes the default
 * arm. The colour is fixed for each type. The label comes from the localized resources, except
 * that a Custom category shows its own name when it has one. The two methods share no state and
 * can be called in any order.
 */
using MelsaRa.DiskStat.LibEngine.DataStructures;
using MelsaRa.DiskStat.WinApp.Properties;
using OxyPlot;
using static MelsaRa.DiskStat.LibEngine.DataStructures.FileCategory;

namespace MelsaRa.DiskStat.WinApp.UI.Charts
{
    /// <summary>
    /// Colour and name of a file category in the charts.
    /// </summary>
    public static class CategoryConverter
    {
        /// <summary>
        /// One colour per category type, the same in either theme; null without a category.
        /// </summary>
        public static OxyColor? CategoryColor(FileCategory category)
        {
            // A null category gives no colour rather than the default one, so callers must handle
            // a missing value; CategoryText instead gives the no-category label for null.
            if (category == null) return null;

            // None, and any type without an arm here, share the default colour.
            uint argb = category.Category switch
            {
                CategoryType.Picture => 0xFFE67E22,
                CategoryType.Photo => 0xFFF1C40F,
                CategoryType.PhotoRaw => 0xFFB9770E,
                CategoryType.Video => 0xFFE74C3C,
                CategoryType.Music => 0xFF9B59B6,
                CategoryType.Document => 0xFF3498DB,
                CategoryType.File => 0xFF95A5A6,
                CategoryType.System => 0xFF34495E,
                CategoryType.Application => 0xFF1ABC9C,
                CategoryType.StoreApp => 0xFF2ECC71,
                CategoryType.Custom => 0xFFE84393,
                _ => 0xFFBDC3C7,
            };
            // The value is read as ARGB, with alpha in the top byte.
            return OxyColor.FromUInt32(argb);
        }

        /// <summary>
        /// The localized name (a custom category's own name), marked for files in cloud folders.
        /// </summary>
        public static string CategoryText(FileCategory category, bool isCloud)
        {
            // The null-conditional switch sends a null category to the default arm; a Custom
            // category with a null or empty name gets the generic custom label.
            string text = category?.Category switch
            {
                CategoryType.Picture => Resources.Category_Picture,
                CategoryType.Photo => Resources.Category_Photo,
                CategoryType.PhotoRaw => Resources.Category_PhotoRaw,
                CategoryType.Video => Resources.Category_Video,
                CategoryType.Music => Resources.Category_Music,
                CategoryType.Document => Resources.Category_Document,
                CategoryType.File => Resources.Category_File,
                CategoryType.System => Resources.Category_System,
                CategoryType.Application => Resources.Category_Application,
                CategoryType.StoreApp => Resources.Category_StoreApp,
                CategoryType.Custom => string.IsNullOrEmpty(category.Name) ? Resources.Category_Custom : category.Name,
                _ => Resources.Category_None,
            };
            // Cloud files keep the category text and add the template in parentheses, so "Video"
            // becomes "Video (template text)".
            return isCloud ? $"{text} ({Resources.Category_CloudTemplate})" : text;
        }
    }
}
