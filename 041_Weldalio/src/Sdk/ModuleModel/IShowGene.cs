namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A limit-up gene view whose gene rows can be hidden (101's limit-up grid sets false on its
    /// hover preview); 103's widget and 089's plug-in implement it.
    /// </summary>
    public interface IShowGene
    {
        bool isShowGene { get; set; }
    }
}
