  /*
   * Shared contracts for the module's strategy blocks: save, cancel and edit actions, setters for
   * a query and its securities result, a search mode and a grid result state, plus delegates for
   * indicator changes and the ResultType and SearchControlMode enums.
   */
  namespace Module.TorteLio
  {
    public interface ISaveBlockSettable
    {
        void Save();
        void Cancel();
        void Edit();
    }
    public delegate void indicator_changed(string msg);

    public interface IBlockStrategySecuritiesSettable
    {
        void set_query(string msg);
        void set_securities(StrategryResult result);
    }

    public interface IBlockStrategySettable
    {
        SearchControlMode mode { get; set; }
    }

    public interface IResultSettable
    {
        ResultType GridResult { get; set; }
    }
    public delegate void add_indicator_handler(string data);
    public delegate void remove_indicator_handler(string data);
    public delegate void remove_all_indicator_handler();

    public enum ResultType
    {
        Nomal,
        NoStrategy,
        Lodding,
        NoResult,
        NoResultEditMode,
        // A strategy being edited that found nothing yet (the held edit-mode no-result state).
        FirstIn = NoResultEditMode
    }
    /// <summary>
    /// No access modifier is given, so this interface is internal to the assembly, unlike the
    /// public ones around it.
    /// </summary>
    interface IRequestable
    {
        void request_securites();
        bool isChecked { get; set; }
    }

    public delegate void NegativeStockPoolHandler(object sender, int selectedindex);

    public enum SearchControlMode
    {
        Normal,
        Recommend,
        EditMode
    }
  }
