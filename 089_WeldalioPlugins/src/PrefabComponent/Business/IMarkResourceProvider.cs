using Weldalio.Context;

namespace PrefabComponent.Business
{
    /// <summary>
    /// The images, brushes and texts of the mark component (colour and number marks, the text mark,
    /// the mark management grid and menus), which the program that hosts it hands in
    /// (108's WeldalioMarkResourceProvider, given to MarkHelper.SetMarkConfig at the widgets' start).
    /// </summary>
    public interface IMarkResourceProvider
    {
        string GetNumberMarkImage(NumberMark numberMark);

        NumberMark GetNumberMark(string numberImageKey);

        string GetNumberMarkImage(int numberMark);

        string GetColorMarkBrushKey(string colorResource);

        ColorMark GetColorMark(string key);

        string GetColorMarkImageKey(ColorMark colorResource);

        string GetColorMarkPathKey(bool isvalid);

        string GetVisibleIcon(bool IsVisible);

        string GetColumnHeader(string ColumnHeaderKey);

        string GetMenuTextKey(string menuItemKey);
    }
}
