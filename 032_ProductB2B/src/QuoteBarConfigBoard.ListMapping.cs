/*
 * Keeps several observable lists of controls in step and converts items between ItemControl, Run
 * and TempItemInputBox. An item added to AllControlList is converted and appended to
 * MainControlList, and an item removed from it is sent to one of three per-id lists by its Id. The
 * security value travels as Sec on controls, Tag on runs and Securityzs on entries.
 * initObservableList must run before these lists change, or their handlers never fire.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Documents;
using Weldalio.Core;

namespace Product.B2B;

public partial class QuoteBarConfigBoard : ISetThreeSecurity
{
    /// <summary>
    /// Reads only the first element of NewItems or OldItems, so any further items in a multi-item
    /// change are not processed here.
    /// </summary>
    private void AllControlList_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        IsResetDefualt = false;
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                var Temp = MapItemControl((e.NewItems.SyncRoot as object[])[0] as ItemControl);
                var oldCaretPosition = InputBox.CaretPosition;
                var newCaretPosition = InputBox.Document.ContentEnd;
                var idex = new TextRange(oldCaretPosition, newCaretPosition);
                MainControlList.Add(Temp);
                break;
            case NotifyCollectionChangedAction.Remove:
                // The item is dynamic, so Id is resolved at run time; an item whose Id matches
                // none of the three values is added to no list.
                dynamic item = (e.OldItems.SyncRoot as object[])[0];
                if (item.Id.Equals(ControlId.one))
                {
                    listControl_one.Add(item);
                }
                if (item.Id.Equals(ControlId.two))
                {
                    listControl_two.Add(item);
                }
                if (item.Id.Equals(ControlId.three))
                {
                    listControl_three.Add(item);
                }

                break;
            default:
                break;
        }
    }

    private TempItemInputBox MapItemControl(ItemControl item) => new TempItemInputBox { Securityzs = item.Sec, FromId = IsWhereFrom.userCtrl, Name = item.Text,  };

    private TempItemInputBox MapText( Run run)
    {
        TempItemInputBox temp = new TempItemInputBox();
        // A Run without a Tag gives an entry with default fields. A Tag that is not a Security
        // makes the cast throw InvalidCastException.
        if (run.Tag != null)
        {
            temp.Securityzs = (Security)run.Tag;
            temp.FromId = IsWhereFrom.txt;
            temp.Name = run.Text;
        }
        return temp;
    }
    /// <summary>
    /// Reverses MapText, so MapText(MapRun(x)) keeps Name and security but sets FromId to txt.
    /// </summary>
    private Run MapRun(TempItemInputBox temp)
    {
        Run run = new Run() { Text = temp.Name, Tag = temp.Securityzs };
        return run;
    }

    /// <summary>
    /// Each call adds the handlers again, so calling it twice makes every change run its handler
    /// twice.
    /// </summary>
    private void initObservableList()
    {
        listControl_one.CollectionChanged += ListControl_one_CollectionChanged;
        listControl_two.CollectionChanged += ListControl_two_CollectionChanged;
        listControl_three.CollectionChanged += ListControl_three_CollectionChanged;
        AllControlList.CollectionChanged += AllControlList_CollectionChanged;
        MainControlList.CollectionChanged += MainControlList_CollectionChanged;
        TxtInputList.CollectionChanged += TxtInputList_CollectionChanged;
    }

    private void resetLayout(ObservableCollection<ItemControl> listControl)
    {
        grid.Children.Clear();
        foreach (var ctrl in listControl)
        {
            // pz.x is the row and pz.y the column, so pz (2, 1) places the control in row 2,
            // column 1.
            var row = ctrl.pz.x;
            var column = ctrl.pz.y;
            grid.Children.Add(ctrl);
            Grid.SetColumn(ctrl, column);
            Grid.SetRow(ctrl, row);
        }

    }
}
