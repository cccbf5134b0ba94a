/*
 * Shows a grid of six market category check boxes and keeps the user's choice in FavoriteType.xml
 * under users/<current user name> beside the application. The constructor builds the boxes, loads
 * a FavoriteType from the file and ticks the boxes from it. GetCurrent reads the boxes back into a
 * new FavoriteType, Save writes that and makes it the loaded value, and IsChanged compares the
 * two. The check box labels are the keys stored in the file, so they tie the UI and the saved
 * lists together.
 */
using Weldalio.Core;
using Weldalio.Context;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Controls.Primitives;
using System.Xml.Serialization;

namespace Weldalio.Widgets
{
    public class FavoriteStockManager : Grid
    {
        /// <summary>
        /// Recomputed on each use, so it follows Helpers.GetCurUserName at the moment of loading or
        /// saving.
        /// </summary>
        string path => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName());
        FavoriteType ftype;
        public bool IsChanged { get { return !GetCurrent().Equals(ftype); } }
        public FavoriteStockManager()
        {
            InitializeUI();
            try
            {
                // A missing file, an unreadable file or XML that does not deserialize all end in
                // the catch below, which falls back to the first three categories selected and the
                // last three not.
                using var reader = System.Xml.XmlReader.Create(Path.Combine(path, "FavoriteType.xml"));
                XmlSerializer xs = new XmlSerializer(typeof(FavoriteType));
                ftype = xs.Deserialize(reader) as FavoriteType;
            }
            catch
            {
                ftype = new FavoriteType() { SelectedKey = new List<string>() { "沪深京", "港股", "美股" }, UnselectedKey = new List<string>() { "英股", "基金", "期货" } };
            }
            foreach (var item in Children)
            {
                if (item is CheckBox checkBox)
                {
                    checkBox.IsChecked = ftype.SelectedKey.Contains(checkBox.Content.ToString());
                    // This second assignment sets the final state: a box is checked unless its
                    // label is in UnselectedKey, so a label in neither list shows as checked.
                    checkBox.IsChecked = ftype.UnselectedKey.Contains(checkBox.Content.ToString()) ? false : true;
                }
            }
        }
        internal void Save()
        {
            // ftype takes the current state before the file is written; the writer is opened
            // outside the try, so a failure to create the file reaches the caller, while
            // serialization errors are swallowed.
            ftype = GetCurrent();
            using StreamWriter writer = new StreamWriter(Path.Combine(path, "FavoriteType.xml"));
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(FavoriteType));
                xs.Serialize(writer, ftype);
            }
            catch
            {

            }
        }
        public FavoriteType GetCurrent()
        {
            FavoriteType favoriteType = new FavoriteType();
            foreach (var item in Children)
            {
                if (item is CheckBox checkBox)
                {
                    // A null (indeterminate) IsChecked counts as unselected, so every box lands in
                    // exactly one of the two lists, in Children order.
                    if (checkBox.IsChecked.HasValue && checkBox.IsChecked.Value)
                    {
                        favoriteType.SelectedKey.Add(checkBox.Content.ToString());
                    }
                    else
                    {
                        favoriteType.UnselectedKey.Add(checkBox.Content.ToString());
                    }
                }
            }
            return favoriteType;
        }
        private void InitializeUI()
        {
            // Two equal star columns and four rows: the heading spans both columns in row 0, and
            // the six boxes fill rows 1 to 3 in pairs.
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition());
            RowDefinitions.Add(new RowDefinition());
            RowDefinitions.Add(new RowDefinition());
            RowDefinitions.Add(new RowDefinition());
            TextBlock textBlock = new TextBlock() { Text = "请选择需要显示的分类" };
            CheckBox HS = new CheckBox() { Content = "沪深京" };
            CheckBox HK = new CheckBox() { Content = "港股" };
            CheckBox US = new CheckBox() { Content = "美股" };
            CheckBox UK = new CheckBox() { Content = "英股" };
            CheckBox FUND = new CheckBox() { Content = "基金" };
            CheckBox FUTUREU = new CheckBox() { Content = "期货" };
            Grid.SetColumn(textBlock, 0); Grid.SetColumnSpan(textBlock, 2);
            Grid.SetColumn(HS, 0); Grid.SetColumn(HK, 1);
            Grid.SetColumn(US, 0); Grid.SetColumn(UK, 1);
            Grid.SetColumn(FUND, 0); Grid.SetColumn(FUTUREU, 1);
            Grid.SetRow(textBlock, 0);
            Grid.SetRow(HS, 1); Grid.SetRow(HK, 1);
            Grid.SetRow(US, 2); Grid.SetRow(UK, 2);
            Grid.SetRow(FUND, 3); Grid.SetRow(FUTUREU, 3);
            Children.Add(textBlock);
            Children.Add(HS); Children.Add(HK);
            Children.Add(US);
            Children.Add(UK);
            Children.Add(FUND); Children.Add(FUTUREU);
        }
    }

}
