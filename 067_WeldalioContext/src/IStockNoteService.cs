/*
 * Contract for a store of StockNote objects keyed by market code, set up through InitializeAsync.
 * Notes are read, added, updated and removed by market code, and most bulk methods return an int.
 * Single updates take a sender and a delegate that changes the note in place.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Context
{
    public interface IStockNoteService : IContextService
    {
        Task InitializeAsync();

        StockNote GetStockNote(string marketCode);

        IReadOnlyList<StockNote> GetStockNotes();

        int AddStockNotes(IEnumerable<StockNote> stockNotes);

        bool UpdateStockNote(string marketCode, object sender, System.Action<StockNote> update);

        void UpdateStockNotes(IReadOnlyList<string> marketCodes, System.Action<IList<StockNote>> update);

        int RemoveStockNotes(IReadOnlyList<string> marketCodes);

        int UpdateCheckNumbers(IReadOnlyDictionary<string, int> checkNumberMap);

        int UpdateCodeBrushs(IReadOnlyDictionary<string, string> codeBrushMap);
    }
}
