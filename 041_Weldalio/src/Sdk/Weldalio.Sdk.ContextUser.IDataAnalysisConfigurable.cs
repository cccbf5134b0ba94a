/*
 * Extends the cell layout contract with analysis types, charts, column-by-row resizing and a
 * layout reset.
 */
using GalvoLin.Abstractions;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public interface IDataAnalysisConfigurable:IDataAnalysisLayoutConfigurable
    {
        DataAnalysis[] DataAnalysisTypes { set; get; }
        List<Chart> Charts { get; }

        void Resize(int col,int row);

        void ResetLayout();
    }
}
