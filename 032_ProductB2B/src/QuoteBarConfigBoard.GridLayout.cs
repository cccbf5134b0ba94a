/*
 * Builds and maintains three 8-column by 2-row grids of selectable index tiles, and saves the
 * chosen tiles. setGrid fills listControl_one, listControl_two and listControl_three with fixed
 * ItemControl entries, attaches a MouseUp handler to each and places them in grid, grid_two and
 * grid_three by their stored row and column. A click on a tile is acted on only while
 * MainControlList holds fewer than five entries and Thicking is hidden; it removes the tile from
 * its list and moves the following grid children back one cell, using index / column count for the
 * row and index % column count for the column. removeAddClickEvent puts a tile back into the first
 * list at its ordered place and re-lays out that list, and WirteToXMLSetState writes the count and
 * each MainControlList entry through Configger. The mapping helpers read column counts from the
 * grids, so setGrid must run before them.
 */
namespace Product.B2B
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using Weldalio.Core;
    using Weldalio.DataModel.Business;
    using System.Windows;

    public partial class QuoteBarConfigBoard : UserControl, ISetThreeSecurity
    {
        /// <summary>
        /// Re-inserts a tile into the first list and then recomputes every tile's cell. The insert
        /// must come first so that the re-layout also covers the re-inserted tile.
        /// </summary>
        private void removeAddClickEvent()
        {

            afterAddRemoveDealData();

            afterAddRemoveResetLayout(listControl_one);

        }

        /// <summary>
        /// If remove_list_one is set, its first entry goes back into listControl_one at a position
        /// equal to the number of tiles whose SelfIndex is below bt1.Tag, and is appended to grid's
        /// children. Example: with Tag 3 and SelfIndex values 0, 1 and 5, two values are smaller,
        /// so the tile is inserted at position 2. This keeps the list ordered by SelfIndex as long
        /// as it was ordered before.
        /// </summary>
        private void afterAddRemoveDealData()
        {
            if (remove_list_one != null)
            {
                int locationSearch=0 ;
                ObservableCollection<ItemControl> sub_LC_LO = new ObservableCollection<ItemControl>();
                foreach (var item in listControl_one)
                {
                    // Convert.ToInt16 returns 0 for a null Tag, and then only negative SelfIndex
                    // values would count as smaller. Tag values outside the short range throw
                    // OverflowException.
                    short tagIndex = Convert.ToInt16(bt1.Tag);
                    int currentItemIndex = item.SelfIndex;
                    if (tagIndex > currentItemIndex)
                    {
                        sub_LC_LO.Add(item);
                    }
                }
                locationSearch = sub_LC_LO.Count;
                listControl_one.Insert(locationSearch, remove_list_one[0]);
                // The tile is appended to the end of grid.Children whatever its list position is.
                // Its cell is set afterwards from the list position, not from the child order.
                grid.Children.Add(remove_list_one[0]);
            }

        }

        /// <summary>
        /// Places each tile by its position in the given list: position i goes to row i / column
        /// count and column i % column count of grid. Example: with 8 columns, position 10 lands in
        /// row 1, column 2. The column count comes from grid, so this mapping fits listControl_one.
        /// </summary>
        private void afterAddRemoveResetLayout(ObservableCollection<ItemControl> listControl)
        {
            for (int i = 0; i < listControl.Count; i++)
            {
                PositionForZHwin pz = mapXY(i);//对应位置
                int x = pz.x;
                int y = pz.y;
                // PositionForZHwin.x holds the row and y holds the column, which is why they are
                // assigned crosswise.
                Grid.SetColumn(listControl[i], y);
                Grid.SetRow(listControl[i], x);

            }
        }

        /// <summary>
        /// Copies the first three entries of remove_list_one onto bt1, bt2 and bt3, putting
        /// SelfIndex in Tag and the label in Content. afterAddRemoveDealData later reads bt1.Tag to
        /// find the insertion point. This method expects at least three entries.
        /// </summary>
        private void addInputText()
        {
            if (remove_list_one != null)
            {
                var a = remove_list_one[0];
                bt1.Tag = a.SelfIndex;
                bt1.Content = a.Text;
                var b = remove_list_one[1];
                bt2.Content = b.Text;
                bt2.Tag = b.SelfIndex;
                var c = remove_list_one[2];
                bt3.Tag = c.SelfIndex;
                bt3.Content = c.Text;
            }

        }

        /// <summary>
        /// Builds a tile at row x, column y for the given panel id, with the security in Sec and
        /// the label in Text.
        /// </summary>
        private ItemControl createItemConrolBySomething(int x, int y, Security se, ControlId id, string name)
        {
            ItemControl ic = new ItemControl(x, y, id) { Sec = se,Text=name };
            return ic;
        }

        /// <summary>
        /// Fills the first panel with 13 tiles: eight in row 0, columns 0 to 7, then five in row 1,
        /// columns 0 to 4. They are added in row-major order, so each tile's list position equals
        /// its cell index. Example: tile k at row 1, column 0 sits at position 8 = 8 + 0.
        /// </summary>
        private void setListData(ObservableCollection<ItemControl> list)
        {

            ItemControl a = createItemConrolBySomething(0, 0, new Security(Markets.ShanghaiIndex, "1A0001"), ControlId.one, "沪指");
            ItemControl b = createItemConrolBySomething(0, 1, new Security(Markets.ShenzhenIndex, "399001"), ControlId.one, "深指");
            ItemControl c = createItemConrolBySomething(0, 2, new Security(Markets.ShenzhenIndex, "399006"), ControlId.one, "创指");
            ItemControl d = createItemConrolBySomething(0, 3, new Security(Markets.ShanghaiIndex, "1B0688"), ControlId.one, "科创50");
            ItemControl e = createItemConrolBySomething(0, 4, new Security(Markets.ShenzhenIndex, "399005"), ControlId.one, "中小100");
            ItemControl f = createItemConrolBySomething(0, 5, new Security(Markets.ShenzhenIndex, "399300"), ControlId.one, "沪深300");
            ItemControl g = createItemConrolBySomething(0, 6, new Security(Markets.ShanghaiIndex, "1B0016"), ControlId.one, "上证50");
            ItemControl j = createItemConrolBySomething(0, 7, new Security(Markets.ShanghaiIndex, "1B0905"), ControlId.one, "中证500");
            ItemControl k = createItemConrolBySomething(1, 0, new Security(Markets.IndexFuture, "IFLX0"), ControlId.one, "沪深当月");
            ItemControl l = createItemConrolBySomething(1, 1, new Security(Markets.IndexFuture, "IHLX0"), ControlId.one, "上证当月");
            ItemControl n = createItemConrolBySomething(1, 2, new Security(Markets.IndexFuture, "ICLX0"), ControlId.one, "中证当月");
            ItemControl o = createItemConrolBySomething(1, 3, new Security(Markets.UsaIndex, "RENTETIA9"), ControlId.one, "富时A50");
            ItemControl p = createItemConrolBySomething(1, 4, new Security(Markets.UsaIndex, "RENTETIA3"), ControlId.one, "富时A200");

            // The add order must follow row and column order, because later re-layouts derive
            // cells from list and child positions.
            list.Add(a);
            list.Add(b);
            list.Add(c);
            list.Add(d);
            list.Add(e);
            list.Add(f);
            list.Add(g);
            list.Add(j);
            list.Add(k);
            list.Add(l);
            list.Add(n);
            list.Add(o);
            list.Add(p);
        }

        /// <summary>
        /// Saves MainControlList. It writes the count first, then each entry's code, market, name
        /// and source marker into one numbered slot per position, from SetA_One_Group for position
        /// 0 to SetA_Five_Group for position 4. A count of n writes slots 1 to n; counts of 0 or
        /// above 5 write only the count. Any exception is swallowed, so slots written before a
        /// failure stay written.
        /// </summary>
        private void WirteToXMLSetState()
        {
            try
            {
                int currentIndex = MainControlList.Count;
                // The count is passed as a string. A false return from Configger stops the method
                // before any slot is written.
                bool isSuccess = Configger.SetAGoupCount(currentIndex.ToString());
                if (!isSuccess)
                {
                    return;
                }
                switch (currentIndex)
                {
                    case 1:
                        Security sec = MainControlList[0].Securityzs;
                        string name1 = MainControlList[0].Name;
                        // The source marker stays empty when FromId is neither txt nor userCtrl.
                        // Every entry below follows the same rule.
                        string istease1 = string.Empty;
                        if (MainControlList[0].FromId.Equals(IsWhereFrom.txt))
                        {
                            istease1 = XMLPosition.IsFromTxt;
                        }
                        else if (MainControlList[0].FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            istease1 = XMLPosition.IsFromUserControl;
                        }
                        // Every stored name passes through qudiaoMaohao before it is written.
                        name1 = qudiaoMaohao(name1);
                        Configger.SetA_One_Group(sec.Code.ToString(), sec.Market.ToString(), name1, istease1);
                        break;
                    case 2:
                        Security oneSec = MainControlList[0].Securityzs;
                        string oneName = MainControlList[0].Name;
                        string oneIsTease = string.Empty;
                        if (MainControlList[0].FromId.Equals(IsWhereFrom.txt))
                        {
                            oneIsTease = XMLPosition.IsFromTxt;
                        }
                        else if (MainControlList[0].FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            oneIsTease = XMLPosition.IsFromUserControl;
                        }
                        oneName = qudiaoMaohao(oneName);
                        Configger.SetA_One_Group(oneSec.Code.ToString(), oneSec.Market.ToString(), oneName, oneIsTease);


                        Security towSec = MainControlList[1].Securityzs;
                        string towName = MainControlList[1].Name;
                        string towIsTease = string.Empty;
                        if (MainControlList[1].FromId.Equals(IsWhereFrom.txt))
                        {
                            towIsTease = XMLPosition.IsFromTxt;
                        }
                        else if (MainControlList[1].FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            towIsTease = XMLPosition.IsFromUserControl;
                        }
                        towName = qudiaoMaohao(towName);
                        Configger.SetA_Two_Group(towSec.Code.ToString(), towSec.Market.ToString(), towName, towIsTease);
                        break;
                    case 3:
                        Security OneSec = MainControlList[0].Securityzs;
                        string OneName = MainControlList[0].Name;
                        string OneIsTease = string.Empty;
                        if (MainControlList[0].FromId.Equals(IsWhereFrom.txt))
                        {
                            OneIsTease = XMLPosition.IsFromTxt;
                        }
                        else if (MainControlList[0].FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            OneIsTease = XMLPosition.IsFromUserControl;
                        }
                        OneName = qudiaoMaohao(OneName);
                        Configger.SetA_One_Group(OneSec.Code.ToString(), OneSec.Market.ToString(), OneName, OneIsTease);


                        Security TowSec = MainControlList[1].Securityzs;
                        string TowName = MainControlList[1].Name;
                        string TowIsTease = string.Empty;
                        if (MainControlList[1].FromId.Equals(IsWhereFrom.txt))
                        {
                            TowIsTease = XMLPosition.IsFromTxt;
                        }
                        else if (MainControlList[1].FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            TowIsTease = XMLPosition.IsFromUserControl;
                        }
                        TowName = qudiaoMaohao(TowName);
                        Configger.SetA_Two_Group(TowSec.Code.ToString(), TowSec.Market.ToString(), TowName, TowIsTease);


                        Security ThreeSec = MainControlList[2].Securityzs;
                        string ThreeName = MainControlList[2].Name;
                        string ThreeIsTease = string.Empty;
                        if (MainControlList[2].FromId.Equals(IsWhereFrom.txt))
                        {
                            ThreeIsTease = XMLPosition.IsFromTxt;
                        }
                        else if (MainControlList[2].FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            ThreeIsTease = XMLPosition.IsFromUserControl;
                        }
                        ThreeName = qudiaoMaohao(ThreeName);
                        Configger.SetA_Three_Group(ThreeSec.Code.ToString(), ThreeSec.Market.ToString(), ThreeName, ThreeIsTease);
                        break;
                    case 4:
                        Security ASec1 = MainControlList[0].Securityzs;
                        string AName1 = MainControlList[0].Name;
                        string AIsTease1 = string.Empty;
                        if (MainControlList[0].FromId.Equals(IsWhereFrom.txt))
                        {
                            AIsTease1 = XMLPosition.IsFromTxt;
                        }
                        else if (MainControlList[0].FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            AIsTease1 = XMLPosition.IsFromUserControl;
                        }
                        AName1 = qudiaoMaohao(AName1);
                        Configger.SetA_One_Group(ASec1.Code.ToString(), ASec1.Market.ToString(), AName1, AIsTease1);


                        Security BSec1 = MainControlList[1].Securityzs;
                        string BName1 = MainControlList[1].Name;
                        string BIsTease1 = string.Empty;
                        if (MainControlList[1].FromId.Equals(IsWhereFrom.txt))
                        {
                            BIsTease1 = XMLPosition.IsFromTxt;
                        }
                        else if (MainControlList[1].FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            BIsTease1 = XMLPosition.IsFromUserControl;
                        }
                        BName1 = qudiaoMaohao(BName1);
                        Configger.SetA_Two_Group(BSec1.Code.ToString(), BSec1.Market.ToString(), BName1, BIsTease1);


                        Security CSec1 = MainControlList[2].Securityzs;
                        string CName1 = MainControlList[2].Name;
                        string CIsTease1 = string.Empty;
                        if (MainControlList[2].FromId.Equals(IsWhereFrom.txt))
                        {
                            CIsTease1 = XMLPosition.IsFromTxt;
                        }
                        else if (MainControlList[2].FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            CIsTease1 = XMLPosition.IsFromUserControl;
                        }
                        CName1 = qudiaoMaohao(CName1);
                        Configger.SetA_Three_Group(CSec1.Code.ToString(), CSec1.Market.ToString(), CName1, CIsTease1);


                        Security DSec1 = MainControlList[3].Securityzs;
                        string DName1 = MainControlList[3].Name;
                        string DIsTease1 = string.Empty;
                        if (MainControlList[3].FromId.Equals(IsWhereFrom.txt))
                        {
                            DIsTease1 = XMLPosition.IsFromTxt;
                        }
                        else if (MainControlList[3].FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            DIsTease1 = XMLPosition.IsFromUserControl;
                        }
                        DName1 = qudiaoMaohao(DName1);
                        Configger.SetA_Four_Group(DSec1.Code.ToString(), DSec1.Market.ToString(), DName1, DIsTease1);
                        break;
                    case 5:
                        Security ASec = MainControlList[0].Securityzs;
                        string AName = MainControlList[0].Name;
                        string AIsTease = string.Empty;
                        if (MainControlList[0].FromId.Equals(IsWhereFrom.txt))
                        {
                            AIsTease = XMLPosition.IsFromTxt;
                        }
                        else if (MainControlList[0].FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            AIsTease = XMLPosition.IsFromUserControl;
                        }
                        AName = qudiaoMaohao(AName);
                        Configger.SetA_One_Group(ASec.Code.ToString(), ASec.Market.ToString(), AName, AIsTease);


                        Security BSec = MainControlList[1].Securityzs;
                        string BName = MainControlList[1].Name;
                        string BIsTease = string.Empty;
                        if (MainControlList[1].FromId.Equals(IsWhereFrom.txt))
                        {
                            BIsTease = XMLPosition.IsFromTxt;
                        }
                        else if (MainControlList[1].FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            BIsTease = XMLPosition.IsFromUserControl;
                        }
                        BName = qudiaoMaohao(BName);
                        Configger.SetA_Two_Group(BSec.Code.ToString(), BSec.Market.ToString(), BName, BIsTease);


                        Security CSec = MainControlList[2].Securityzs;
                        string CName = MainControlList[2].Name;
                        string CIsTease = string.Empty;
                        if (MainControlList[2].FromId.Equals(IsWhereFrom.txt))
                        {
                            CIsTease = XMLPosition.IsFromTxt;
                        }
                        else if (MainControlList[2].FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            CIsTease = XMLPosition.IsFromUserControl;
                        }
                        CName = qudiaoMaohao(CName);
                        Configger.SetA_Three_Group(CSec.Code.ToString(), CSec.Market.ToString(), CName, CIsTease);


                        Security DSec = MainControlList[3].Securityzs;
                        string DName = MainControlList[3].Name;
                        string DIsTease = string.Empty;
                        if (MainControlList[3].FromId.Equals(IsWhereFrom.txt))
                        {
                            DIsTease = XMLPosition.IsFromTxt;
                        }
                        else if (MainControlList[3].FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            DIsTease = XMLPosition.IsFromUserControl;
                        }
                        DName = qudiaoMaohao(DName);
                        Configger.SetA_Four_Group(DSec.Code.ToString(), DSec.Market.ToString(), DName, DIsTease);


                        Security ESec = MainControlList[4].Securityzs;
                        string EName = MainControlList[4].Name;
                        string EIsTease = string.Empty;
                        if (MainControlList[4].FromId.Equals(IsWhereFrom.txt))
                        {
                            EIsTease = XMLPosition.IsFromTxt;
                        }
                        else if (MainControlList[4].FromId.Equals(IsWhereFrom.userCtrl))
                        {
                            EIsTease = XMLPosition.IsFromUserControl;
                        }
                        EName = qudiaoMaohao(EName);
                        Configger.SetA_Five_Group(ESec.Code.ToString(), ESec.Market.ToString(), EName, EIsTease);
                        break;
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Subscribes clickForItem to MouseUp on each first-panel tile. Calling this twice on the
        /// same tiles would run the handler twice per click.
        /// </summary>
        private void setListEvent(ObservableCollection<ItemControl> listControl)
        {
            foreach (var Control in listControl)
            {
                Control.MouseUp += clickForItem;
            }
        }

        /// <summary>
        /// Fills the second panel with 15 tiles: eight in row 0 and seven in row 1, columns 0 to 6.
        /// They are added in row-major order, so list position equals cell index.
        /// </summary>
        private void setTwoListData(ObservableCollection<ItemControl> list)
        {
            ItemControl a = createItemConrolBySomething(0, 0, new Security(Markets.HongkongIndex, "HSI"), ControlId.two, "恒生指数");
            ItemControl b = createItemConrolBySomething(0, 1, new Security(Markets.HongkongIndex, "HSCCI"), ControlId.two, "红筹指数");
            ItemControl c = createItemConrolBySomething(0, 2, new Security(Markets.HongkongIndex, "HSCEI"), ControlId.two, "国企指数");
            ItemControl d = createItemConrolBySomething(0, 3, new Security(Markets.HongkongIndex, "HSLI"), ControlId.two, "恒生大型股");
            ItemControl e = createItemConrolBySomething(0, 4, new Security(Markets.UsaIndex, "N225"), ControlId.two, "日经225");
            ItemControl f = createItemConrolBySomething(0, 5, new Security(Markets.UsaIndex, "TWII"), ControlId.two, "台湾加权");
            ItemControl g = createItemConrolBySomething(0, 6, new Security(Markets.UsaIndex, "KS11"), ControlId.two, "韩国综合");
            ItemControl j = createItemConrolBySomething(0, 7, new Security(Markets.UsaIndex, "AORD"), ControlId.two, "澳大利亚");

            ItemControl k = createItemConrolBySomething(1, 0, new Security(Markets.UsaIndex, "NZ50"), ControlId.two, "新西兰NZ50");
            ItemControl l = createItemConrolBySomething(1, 1, new Security(Markets.UsaIndex, "AW06"), ControlId.two, "富时亚太");
            ItemControl n = createItemConrolBySomething(1, 2, new Security(Markets.UsaIndex, "STI"), ControlId.two, "新加坡海峡");
            ItemControl o = createItemConrolBySomething(1, 3, new Security(Markets.UsaIndex, "SENSEX"), ControlId.two, "孟买Sensex");
            ItemControl p = createItemConrolBySomething(1, 4, new Security(Markets.UsaIndex, "JKSE"), ControlId.two, "雅加达综合");
            ItemControl r = createItemConrolBySomething(1, 5, new Security(Markets.UsaIndex, "SET"), ControlId.two, "曼谷泰证指数");
            ItemControl s = createItemConrolBySomething(1, 6, new Security(Markets.UsaIndex, "KLSE"), ControlId.two, "亚吉隆坡指数");

            list.Add(a);
            list.Add(b);
            list.Add(c);
            list.Add(d);
            list.Add(e);
            list.Add(f);
            list.Add(g);
            list.Add(j);
            list.Add(k);
            list.Add(l);
            list.Add(n);
            list.Add(o);
            list.Add(p);
            list.Add(r);
            list.Add(s);
        }
        /// <summary>
        /// Subscribes Item_two_MouseDown to the MouseUp event of each second-panel tile.
        /// </summary>
        private void setTwoListEvent(ObservableCollection<ItemControl> list)
        {
            foreach (var Control in list)
            {
                Control.MouseUp += Item_two_MouseDown;
            }
        }

        /// <summary>
        /// Fills the third panel with 11 tiles: eight in row 0 and three in row 1, columns 0 to 2,
        /// in row-major order.
        /// </summary>
        private void setThreeListData(ObservableCollection<ItemControl> list)
        {
            ItemControl a = createItemConrolBySomething(0, 0, new Security(Markets.UsaIndex, "DJI"), ControlId.three, "道琼斯");
            ItemControl b = createItemConrolBySomething(0, 1, new Security(Markets.UsaIndex, "IXIC"), ControlId.three, "纳斯达克");
            ItemControl c = createItemConrolBySomething(0, 2, new Security(Markets.UsaIndex, "SPX"), ControlId.three, "标普500");
            ItemControl d = createItemConrolBySomething(0, 3, new Security(Markets.UsaIndex, "XAX"), ControlId.three, "美证交所");
            ItemControl e = createItemConrolBySomething(0, 4, new Security(Markets.UsaIndex, "IBOV"), ControlId.three, "圣保罗IBOV");
            ItemControl f = createItemConrolBySomething(0, 5, new Security(Markets.UsaIndex, "MERV"), ControlId.three, "阿根廷MERV");
            ItemControl g = createItemConrolBySomething(0, 6, new Security(Markets.UsaIndex, "MXX"), ControlId.three, "墨西哥MXX");
            ItemControl j = createItemConrolBySomething(0, 7, new Security(Markets.UsaIndex, "NYA"), ControlId.three, "纽交所综合");

            ItemControl k = createItemConrolBySomething(1, 0, new Security(Markets.UsaIndex, "FTSE"), ControlId.three, "伦敦富时100");
            ItemControl l = createItemConrolBySomething(1, 1, new Security(Markets.UsaIndex, "FCHI"), ControlId.three, "法国CAC40");
            ItemControl n = createItemConrolBySomething(1, 2, new Security(Markets.UsaIndex, "GDAXI"), ControlId.three, "德国DAX");


            list.Add(a);
            list.Add(b);
            list.Add(c);
            list.Add(d);
            list.Add(e);
            list.Add(f);
            list.Add(g);
            list.Add(j);
            list.Add(k);
            list.Add(l);
            list.Add(n);

        }
        /// <summary>
        /// Subscribes Item_Three_MouseDown to the MouseUp event of each third-panel tile.
        /// </summary>
        private void setThreeListEvent(ObservableCollection<ItemControl> list)
        {
            foreach (var Control in list)
            {
                Control.MouseUp += Item_Three_MouseDown;
            }
        }



        /// <summary>
        /// Gate shared by all three click handlers. When MainControlList already holds exactly five
        /// entries, it calls AfterTipOpen and returns true so the handler stops. Five matches the
        /// five slots that WirteToXMLSetState can write.
        /// </summary>
        private bool SetMouseDownDisable()
        {

            if (this.MainControlList.Count == 5)
            {
                AfterTipOpen();
                return true;
            }
            return false;
        }


        /// <summary>
        /// Handles a click on a third-panel tile. It hides Thicking if shown and clears IsFromBack,
        /// then removes the clicked tile from listControl_three and moves the later grid_three
        /// children back one cell.
        /// </summary>
        private void Item_Three_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SetMouseDownDisable())
            {
                return;
            }
            ThickingAndReset();
            IsFromBack = false;
            if (this.MainControlList.Count < 5 && Thicking.IsVisible == false)
            {
                // IndexOf returns the tile's child position, which matches its list position
                // because both were filled in the same order.
                int searchIndex = grid_three.Children.IndexOf(e.Source as ItemControl);
                int index = searchIndex;
                DefThree(searchIndex);
                AfterDefResetlayouThree(index);
            }
        }
        /// <summary>
        /// Handles a click on a second-panel tile with the same flow as the third panel. It adds
        /// one extra stop when Thicking still reports visible after the reset.
        /// </summary>
        private void Item_two_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SetMouseDownDisable())
            {
                return;
            }
            ThickingAndReset();
            IsFromBack = false;
            // In that case the event is marked handled so it goes no further, and focus moves to
            // Thicking.
            if (Thicking.IsVisible == true)
            {
                e.Handled = true;
                Thicking.Focus();
                return;
            }
            if (this.MainControlList.Count < 5 && Thicking.IsVisible == false)
            {
                int searchIndex = grid_two.Children.IndexOf(e.Source as ItemControl);
                int index = searchIndex;
                DefTwo(searchIndex);
                AfterDefResetlayouTwo(index);
            }
        }

        /// <summary>
        /// Builds the three panels. For each panel, the data fill must come before event wiring and
        /// placement, since both loop over the filled list. The first panel's fill and wiring go
        /// through setList.
        /// </summary>
        private void setGrid()
        {
            setList(listControl_one);
            setLocationInGrid(listControl_one);

            setTwoListData(listControl_two);
            setTwoListEvent(listControl_two);
            setTwoLocationInGrid(listControl_two);

            setThreeListData(listControl_three);
            setThreeListEvent(listControl_three);
            setThreeLocationInGrid(listControl_three);
        }

        private void setList(ObservableCollection<ItemControl> list)
        {
            setListData(list);
            setListEvent(list);


        }

        /// <summary>
        /// Rebuilds pa.Inlines, keeping only InlineUIContainer entries in their original order and
        /// dropping every other inline, such as text runs. The containers are first gathered into a
        /// separate list so that pa.Inlines is not changed while it is being enumerated.
        /// </summary>
        private void ResetPaInlines()
        {
            List<InlineUIContainer> result = new List<InlineUIContainer>();
            foreach (Inline item in pa.Inlines)
            {
                InlineUIContainer temp = item as InlineUIContainer;
                if (temp != null)
                {
                    result.Add(temp);
                }
            }
            pa.Inlines.Clear();
            foreach (InlineUIContainer itm in result)
            {
                if (itm != null)
                {
                    InlineUIContainer item = itm;
                    pa.Inlines.Add(item);
                }
            }
        }

        /// <summary>
        /// If Thicking is showing, strips pa down to its UI containers and collapses Thicking. It
        /// does nothing when Thicking is already hidden.
        /// </summary>
        private void ThickingAndReset()
        {
            if (Thicking.IsVisible == true)
            {
                ResetPaInlines();
                Thicking.Visibility = System.Windows.Visibility.Collapsed;

            }
        }
        /// <summary>
        /// Handles a click on a first-panel tile. Besides the five-entry gate and a hidden
        /// Thicking, it needs Thicking.IsCanGoOnEvent to be true. The flag is set back to true at
        /// the end of every click that passes the gate, so a false value blocks just one click.
        /// </summary>
        private void clickForItem(object sender, MouseButtonEventArgs e)
        {
            if (SetMouseDownDisable())
            {
                return;
            }

            ThickingAndReset();
            IsFromBack = false;

            if (this.MainControlList.Count < 5 && Thicking.IsCanGoOnEvent == true && Thicking.IsVisible == false)
            {
                // The clicked tile's child index in grid becomes the removal position.
                int searchIndex = grid.Children.IndexOf(e.Source as ItemControl);
                DefAndResetLayout(searchIndex);

            }
            Thicking.IsCanGoOnEvent = true;



        }

        /// <summary>
        /// Returns a new Grid with the requested numbers of columns and rows. Default definitions
        /// give every column and row an equal star share of the space.
        /// </summary>
        private Grid getColumnRow(int column, int row)
        {
            Grid newGrid = new Grid();
            for (int i = 0; i < column; i++)
            {

                newGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            for (int i = 0; i < row; i++)
            {
                newGrid.RowDefinitions.Add(new RowDefinition());

            }
            return newGrid;
        }

        private void setTextInput()
        {
        }
        /// <summary>
        /// Replaces grid with a fresh 8-column, 2-row grid and adds each tile at the row and column
        /// held in its pz. Eight columns is the divisor mapXY uses, and each panel's tiles fit in
        /// the 16 cells.
        /// </summary>
        private void setLocationInGrid(ObservableCollection<ItemControl> listControl)
        {
            grid = getColumnRow(8, 2);
            grid.Children.Clear();
            foreach (var Control in listControl)
            {
                int x = Control.pz.x;
                int y = Control.pz.y;
                grid.Children.Add(Control);
                
                Grid.SetColumn(Control, y);
                Grid.SetRow(Control, x);

            }
        }
        /// <summary>
        /// Does the same placement for the second panel, into a fresh grid_two.
        /// </summary>
        private void setTwoLocationInGrid(ObservableCollection<ItemControl> listControl)
        {
            grid_two = getColumnRow(8, 2);

            grid_two.Children.Clear();
            foreach (var Control in listControl)
            {
                int x = Control.pz.x;
                int y = Control.pz.y;
                grid_two.Children.Add(Control);
                
                Grid.SetColumn(Control, y);
                Grid.SetRow(Control, x);

            }
        }

        /// <summary>
        /// Does the same placement for the third panel, into a fresh grid_three.
        /// </summary>
        private void setThreeLocationInGrid(ObservableCollection<ItemControl> listControl)
        {
            grid_three = getColumnRow(8, 2);

            grid_three.Children.Clear();
            foreach (var Control in listControl)
            {
                int x = Control.pz.x;
                int y = Control.pz.y;
                grid_three.Children.Add(Control);
                
                Grid.SetColumn(Control, y);
                Grid.SetRow(Control, x);

            }
        }

        /// <summary>
        /// Converts row x and column y of grid into a flat index: row 0 gives y, and row 1 gives
        /// column count + y. Example: row 1, column 3 gives 8 + 3 = 11. Rows other than 0 and 1
        /// leave the result at 0. For cells in the two rows it undoes mapXY.
        /// </summary>
        private int mapIndex(int x, int y)
        {

            int col = grid.ColumnDefinitions.Count;
            int row = grid.RowDefinitions.Count;
            int index = 0;
            if (x <= row)
            {
                if (x == 0)
                {
                    if (y <= col)
                    {
                        index = y;
                    }
                }
                if (x == 1)
                {
                    if (y <= col)
                    {
                        index = col + y;
                    }
                }

            }
            return index;
        }


        /// <summary>
        /// Does the same row-and-column conversion using grid_two's column count.
        /// </summary>
        private int mapTwoIndex(int x, int y)
        {

            int col = grid_two.ColumnDefinitions.Count;
            int row = grid_two.RowDefinitions.Count;
            int index = 0;
            if (x <= row)
            {
                if (x == 0)
                {
                    if (y <= col)
                    {
                        index = y;
                    }
                }
                if (x == 1)
                {
                    if (y <= col)
                    {
                        index = col + y;
                    }
                }

            }
            return index;
        }


        /// <summary>
        /// Does the same row-and-column conversion using grid_three's column count.
        /// </summary>
        private int mapThreeIndex(int x, int y)
        {

            int col = grid_three.ColumnDefinitions.Count;
            int row = grid_three.RowDefinitions.Count;
            int index = 0;
            if (x <= row)
            {
                if (x == 0)
                {
                    if (y <= col)
                    {
                        index = y;
                    }
                }
                if (x == 1)
                {
                    if (y <= col)
                    {
                        index = col + y;
                    }
                }

            }
            return index;
        }

        /// <summary>
        /// Converts a flat index into a cell of grid: row = index / column count and column = index
        /// % column count. Example: index 11 with 8 columns gives row 1, column 3. The column count
        /// is the divisor, so grid must first be built by setLocationInGrid.
        /// </summary>
        private PositionForZHwin mapXY(int index)
        {
            int x = 0;
            int y = 0;
            PositionForZHwin pz = new PositionForZHwin(x, y);
            int col = grid.ColumnDefinitions.Count;
            int row = grid.RowDefinitions.Count;
            pz.x = index / col;
            pz.y = index % col;
            return pz;

        }
        /// <summary>
        /// Does the same index-to-cell conversion using grid_two's column count.
        /// </summary>
        private PositionForZHwin mapXYTwo(int index)
        {
            int x = 0;
            int y = 0;
            PositionForZHwin pz = new PositionForZHwin(x, y);
            int col = grid_two.ColumnDefinitions.Count;
            int row = grid_two.RowDefinitions.Count;
            pz.x = index / col;
            pz.y = index % col;
            return pz;
        }
        /// <summary>
        /// Does the same index-to-cell conversion using grid_three's column count.
        /// </summary>
        private PositionForZHwin mapXYThree(int index)
        {
            int x = 0;
            int y = 0;
            PositionForZHwin pz = new PositionForZHwin(x, y);
            int col = grid_three.ColumnDefinitions.Count;
            int row = grid_three.RowDefinitions.Count;
            pz.x = index / col;
            pz.y = index % col;
            return pz;
        }

        /// <summary>
        /// Removes the tile at index from listControl_one after clamping it: values past the end
        /// become the last position, and values below zero become 0. Sets isRemove to record that a
        /// removal took place.
        /// </summary>
        private void Def(int index)
        {
            if (index >= listControl_one.Count)
            {
                index = listControl_one.Count - 1;
            }
            if (index <= 0)
            {
                index = 0;
            }


            listControl_one.RemoveAt(index);
            isRemove = true;
        }

        /// <summary>
        /// Does the same clamped removal on listControl_two and sets isTwoRemove.
        /// </summary>
        private void DefTwo(int index)
        {
            if (index >= listControl_two.Count)
            {
                index = listControl_two.Count - 1;
            }
            if (index <= 0)
            {
                index = 0;
            }


            listControl_two.RemoveAt(index);
            isTwoRemove = true;
        }

        /// <summary>
        /// Does the same clamped removal on listControl_three and sets isThreeRemove.
        /// </summary>
        private void DefThree(int index)
        {
            if (index >= listControl_three.Count)
            {
                index = listControl_three.Count - 1;
            }
            if (index <= 0)
            {
                index = 0;
            }


            listControl_three.RemoveAt(index);
            isThreeRemove = true;
        }

        /// <summary>
        /// Recomputes cells for grid_two children from position index onward using mapXYTwo.
        /// Children before index keep their cells, since a removal only shifts later ones.
        /// </summary>
        private void AfterDefResetlayouTwo(int index)
        {
            for (int i = index; i < grid_two.Children.Count; i++)
            {
                PositionForZHwin pz = mapXYTwo(i);//对应位置


                int x = pz.x;
                int y = pz.y;
                Grid.SetColumn(grid_two.Children[i], y);
                Grid.SetRow(grid_two.Children[i], x);

            }
        }

        /// <summary>
        /// Recomputes cells for grid_three children from position index onward using mapXYThree.
        /// Earlier children keep their cells.
        /// </summary>
        private void AfterDefResetlayouThree(int index)
        {
            for (int i = index; i < grid_three.Children.Count; i++)
            {
                PositionForZHwin pz = mapXYThree(i);//对应位置


                int x = pz.x;
                int y = pz.y;
                Grid.SetColumn(grid_three.Children[i], y);
                Grid.SetRow(grid_three.Children[i], x);

            }
        }

        /// <summary>
        /// Removes the first-panel tile at index, then re-lays out grid's children from that same
        /// position.
        /// </summary>
        private void DefAndResetLayout(int index)
        {
            Def(index);
            AfterDefResetLayout(index);




        }

        /// <summary>
        /// Moves each grid child from position index onward to the cell its position maps to.
        /// Example: after position 5 is removed, the child now at position 7 (formerly 8, at row 1,
        /// column 0) moves to row 0, column 7. The child now at 8 moves to row 1, column 0.
        /// </summary>
        private void AfterDefResetLayout(int index)
        {
            for (int i = index; i < grid.Children.Count; i++)
            {
                PositionForZHwin pz = mapXY(i);//对应位置


                int x = pz.x;
                int y = pz.y;
                Grid.SetColumn(grid.Children[i], y);
                Grid.SetRow(grid.Children[i], x);

            }
        }

        /// <summary>
        /// Puts every child of grid back at the row and column stored in its own pz, instead of the
        /// cell derived from its child position. Every child is cast to ItemControl for this.
        /// </summary>
        private void AfterAddResetLayout()
        {

            foreach (object item in grid.Children)
            {

                int x = (item as ItemControl).pz.x;
                int y = (item as ItemControl).pz.y;
                Grid.SetColumn(item as ItemControl, y);
                Grid.SetRow(item as ItemControl, x);

            }
        }



    }
}
