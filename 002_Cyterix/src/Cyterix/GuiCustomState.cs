/*
 * Custom GUI states with none as zero, and a shown and a hidden state for each of ten pages.
 */
namespace Cyterix
{
    public enum GuiCustomState
    {
        none = 0,

        visible,
        hide,
        click,
        close,
        confirm,
        page_1,
        page_2,
        page_3,
        page_4,
        page_5,
        page_6,
        page_7,
        page_8,
        page_9,
        page_10,
        /// <summary>
        /// page_n_hide equals page_n + 10: page_3 is 8 and page_3_hide is 18.
        /// </summary>
        page_1_hide,
        page_2_hide,
        page_3_hide,
        page_4_hide,
        page_5_hide,
        page_6_hide,
        page_7_hide,
        page_8_hide,
        page_9_hide,
        page_10_hide,
    }
}
