using Weldalio.Core;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// Lets a grid header be locked or unlocked for editing and exposes the current columns.
    /// </summary>
    public interface ISecurityGridConfigurable
    {
        /// <summary>
        /// Write-only: the caller sets whether the header can be edited.
        /// </summary>
        bool IsHeadEditable { set; }

        Table.BaseModel.IDDtos[] CurrentHeadList { get; }
    }
}
