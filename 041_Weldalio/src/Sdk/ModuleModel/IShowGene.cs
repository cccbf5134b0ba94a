namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A limit-up gene view whose gene rows can be hidden (101's limit-up grid sets false on its
    /// hover preview); written from its callers and implementers (103's widget, 089's plug-in).
    /// </summary>
    public interface IShowGene
    {
        bool isShowGene { get; set; }
    }
}
