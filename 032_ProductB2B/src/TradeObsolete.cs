/*
 * Converts a chart-drawing XML file with a Graphics root into the DrawLineData layout, and
 * computes a bottom-right popup position on the work area. The converter walks each drawing
 * element and picks a branch by element name. It collects the element's anchor points as
 * time/price pairs into a new_draw_line_struct, then sets type, name, width and a packed colour.
 * Only after the whole input is read does it build the output document, with one DrawLine element
 * per collected struct and one KeyPoint child per point. The popup method is independent of the
 * converter and reads only screen metrics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Xml;
using Weldalio.Sdk;

namespace Product.B2B
{
    [Obsolete("和交易相关但是没有使用的代码")]
    class TradeObsolete
    {
        #region NEW & OLD Draw Line File

        /// <summary>
        /// Collected form of one drawing before it is written. LineType and LineName identify the
        /// kind, and list_price holds its anchor points in the order they were read.
        /// </summary>
        public class new_draw_line_struct
        {
            public String LineType;
            public String LineName;
            public String Width;
            public String Color;
            public String Show = "1";
            public String TextContent;

            public String DWIDColor_node;
            public String DWIDFont_node;

            /// <summary>
            /// Created with the struct, so each branch can add points straight away.
            /// </summary>
            public List<struct_time_price> list_price = new List<struct_time_price>();
        }

        /// <summary>
        /// One anchor point. The parameterless constructor sets every field to -1. The converter
        /// passes -1 as open_price for every point, so each KeyPoint's OpenPrice is written as -1.
        /// </summary>
        public class struct_time_price
        {
            /// <summary>
            /// Holds either a yyyyMMdd number or a to_garvitia_time value; once stored, the two are
            /// not told apart.
            /// </summary>
            public long time;
            public double price;
            public double open_price;

            public struct_time_price()
            {
                this.time = -1;
                this.price = -1.0;
                this.open_price = -1.0;
            }

            public struct_time_price(long ti, double pr, double op)
            {
                time = ti;
                price = pr;
                open_price = op;
            }
        }

        /// <summary>
        /// Reads the old Graphics XML and writes one DrawLine element per supported shape. Unknown
        /// element names are skipped. Any parse or IO failure is passed on to the caller.
        /// </summary>
        void convert_old_to_new_xml_file(String old_file_path, String new_file_path, bool is_candle_file)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // Everything is parsed into this list first, and the output document is built only
            // after the loop. A parse failure on any element therefore stops the method before
            // anything is written to new_file_path.
            List<new_draw_line_struct> list_new_struct = new List<new_draw_line_struct>();
            try
            {
                xmlDoc.Load(old_file_path);
                // Only top-level nodes named Graphics are used. The drawings are the children of
                // that node's first child, not its direct children.
                foreach (Object item in xmlDoc.ChildNodes)
                {
                    if ((item as System.Xml.XmlNode).Name == "Graphics")
                    {
                        //遍历所有画线
                        foreach (XmlNode childItem in ((item as System.Xml.XmlNode).FirstChild as XmlNode))
                        {
                            // A fresh struct per drawing element; one that ends in continue is
                            // simply dropped and never added to the list.
                            new_draw_line_struct new_struct = new new_draw_line_struct();

                            System.Xml.XmlNode child = childItem as System.Xml.XmlNode;

                            String name = (childItem as System.Xml.XmlNode).Name;

                            // These shapes share a two-point layout: left_time/top_price, then
                            // right_time/bottom_price. The ruler, channel, speed-resistance and
                            // wave names further down in this chain are included as well.
                            if (name == "PropertiesGraphicsHalfLine" || name == "PropertiesGraphicsSegLine" || name == "PropertiesGraphicsArrowLine"
                                || name == "PropertiesGraphicsLine" || name == "PropertiesGraphicsRectangle" || name == "PropertiesGraphicsEllipse"
                                || name == "PropertiesGraphicsPeriodLine" || name == "PropertiesGraphicsGannLine" || name == "PropertiesGraphicsFibPeriodLine"
                                || name == "PropertiesGraphicsAmplitudeRuler" || name == "PropertiesGraphicsChannelLine" || name == "PropertiesGraphicsSpeedResistance"
                                || name == "PropertiesGraphicsWaveRuler" || name == "PropertiesGraphicsTimeRuler")
                            {
                                //1.
                                DateTime ld = System.DateTime.Parse(child.SelectSingleNode("left_time").InnerText);
                                String tp = child.SelectSingleNode("top_price").InnerText;

                                // Candle files store only the first point as a yyyyMMdd number,
                                // for example 2020-03-05 becomes 20200305. Every later point
                                // always goes through to_garvitia_time, whatever the file kind.
                                long left_time = 0;
                                if (is_candle_file)
                                    left_time = Convert.ToInt64(ld.ToString("yyyyMMdd"));
                                else
                                    left_time = ld.to_garvitia_time();

                                new_struct.list_price.Add(new struct_time_price(left_time, Convert.ToDouble(tp), -1));

                                //2.
                                long right_time = System.DateTime.Parse(child.SelectSingleNode("right_time").InnerText).to_garvitia_time();
                                String bomp = child.SelectSingleNode("bottom_price").InnerText;

                                new_struct.list_price.Add(new struct_time_price(right_time, Convert.ToDouble(bomp), -1));

                                //直线
                                if (name == "PropertiesGraphicsSegLine")
                                {
                                    // Each name accepted by the outer test has its own LineName
                                    // and LineType here. A name added to that test without a
                                    // matching branch here would leave both unset while still
                                    // being written out.
                                    new_struct.LineName = "直线";
                                    new_struct.LineType = "49";
                                }

                                //线段
                                else if (name == "PropertiesGraphicsLine")
                                {
                                    new_struct.LineName = "线段";
                                    new_struct.LineType = "16";
                                }
                                else if (name == "PropertiesGraphicsHalfLine")
                                {
                                    new_struct.LineName = "射线";
                                    new_struct.LineType = "48";
                                }
                                else if (name == "PropertiesGraphicsArrowLine")
                                {
                                    new_struct.LineName = "箭头线段";
                                    new_struct.LineType = "62";
                                }

                                else if (name == "PropertiesGraphicsRectangle")
                                {
                                    new_struct.LineName = "矩形";
                                    new_struct.LineType = "20";
                                }

                                else if (name == "PropertiesGraphicsEllipse")
                                {
                                    new_struct.LineName = "圆";
                                    new_struct.LineType = "70";
                                }

                                else if (name == "PropertiesGraphicsPeriodLine")
                                {
                                    new_struct.LineName = "等周期线";
                                    new_struct.LineType = "26";
                                }
                                else if (name == "PropertiesGraphicsGannLine")
                                {
                                    new_struct.LineName = "江恩角度线";
                                    new_struct.LineType = "82";
                                }
                                else if (name == "PropertiesGraphicsFibPeriodLine")
                                {
                                    new_struct.LineName = "斐波那契周期线";
                                    new_struct.LineType = "27";
                                }

                                else if (name == "PropertiesGraphicsAmplitudeRuler")
                                {
                                    new_struct.LineName = "幅度尺";
                                    new_struct.LineType = "88";
                                }
                                else if (name == "PropertiesGraphicsChannelLine")
                                {
                                    new_struct.LineName = "通道线";
                                    new_struct.LineType = "47";
                                }
                                else if (name == "PropertiesGraphicsSpeedResistance")
                                {
                                    new_struct.LineName = "速阻线";
                                    new_struct.LineType = "81";
                                }
                                else if (name == "PropertiesGraphicsWaveRuler")
                                {
                                    new_struct.LineName = "波浪尺";
                                    new_struct.LineType = "89";
                                }
                                else if (name == "PropertiesGraphicsTimeRuler")
                                {
                                    new_struct.LineName = "时间尺";
                                    new_struct.LineType = "79";
                                }


                            }
                            else if (name == "PropertiesGraphicsText")
                            {
                                //1.
                                DateTime ld = System.DateTime.Parse(child.SelectSingleNode("left_time").InnerText);
                                String tp = child.SelectSingleNode("top_price").InnerText;

                                long left_time = 0;
                                if (is_candle_file)
                                    left_time = Convert.ToInt64(ld.ToString("yyyyMMdd"));
                                else
                                    left_time = ld.to_garvitia_time();

                                new_struct.list_price.Add(new struct_time_price(left_time, Convert.ToDouble(tp), -1));

                                //2.
                                long right_time = System.DateTime.Parse(child.SelectSingleNode("right_time").InnerText).to_garvitia_time();
                                String bomp = child.SelectSingleNode("bottom_price").InnerText;

                                new_struct.list_price.Add(new struct_time_price(right_time, Convert.ToDouble(bomp), -1));

                                // Beyond the same two points as the shared group, this branch also
                                // stores the Text node's content. It is the only branch that does,
                                // and the writer emits that content as the TextContent attribute.
                                String text = child.SelectSingleNode("Text").InnerText;
                                new_struct.TextContent = text;
                                new_struct.LineName = "文字注释";
                                new_struct.LineType = "67";
                            }

                            else if (name == "PropertiesGraphicsFibonacciLine")
                            {
                                //1.
                                DateTime ld = System.DateTime.Parse(child.SelectSingleNode("right_time").InnerText);
                                // Points are read in reverse order here. The first stored point is
                                // right_time with bottom_price, so in a candle file the yyyyMMdd
                                // form goes to the right-hand time. left_time with top_price
                                // becomes the second point, in to_garvitia_time form.
                                String tp = child.SelectSingleNode("bottom_price").InnerText;

                                long left_time = 0;
                                if (is_candle_file)
                                    left_time = Convert.ToInt64(ld.ToString("yyyyMMdd"));
                                else
                                    left_time = ld.to_garvitia_time();

                                new_struct.list_price.Add(new struct_time_price(left_time, Convert.ToDouble(tp), -1));

                                //2.
                                long right_time = System.DateTime.Parse(child.SelectSingleNode("left_time").InnerText).to_garvitia_time();
                                String bomp = child.SelectSingleNode("top_price").InnerText;

                                new_struct.list_price.Add(new struct_time_price(right_time, Convert.ToDouble(bomp), -1));

                                if (name == "PropertiesGraphicsFibonacciLine")
                                {
                                    new_struct.LineName = "水平黄金分割";
                                    new_struct.LineType = "23";
                                }
                            }

                            else if (name == "PropertiesGraphicsHorizonLine" || name == "PropertiesGraphicsVerticalLine")
                            {
                                //1.
                                DateTime ld = System.DateTime.Parse(child.SelectSingleNode("left_time").InnerText);
                                // Horizontal and vertical lines keep a single anchor; any
                                // right_time or bottom_price in the element is not read.
                                String tp = child.SelectSingleNode("top_price").InnerText;

                                long left_time = 0;
                                if (is_candle_file)
                                    left_time = Convert.ToInt64(ld.ToString("yyyyMMdd"));
                                else
                                    left_time = ld.to_garvitia_time();

                                // Both kinds store a time and a price for their one point, even
                                // though each is drawn along only one of them.
                                new_struct.list_price.Add(new struct_time_price(left_time, Convert.ToDouble(tp), -1));

                                if (name == "PropertiesGraphicsHorizonLine")
                                {
                                    new_struct.LineName = "水平线";
                                    new_struct.LineType = "54";
                                }
                                else if (name == "PropertiesGraphicsVerticalLine")
                                {
                                    new_struct.LineName = "垂直线";
                                    new_struct.LineType = "55";

                                }

                            }
                            else if (name == "PropertiesGraphicsParallelLine")
                            {
                                //1.
                                DateTime ld = System.DateTime.Parse(child.SelectSingleNode("left_time").InnerText);
                                String tp = child.SelectSingleNode("top_price").InnerText;

                                long left_time = 0;
                                if (is_candle_file)
                                    left_time = Convert.ToInt64(ld.ToString("yyyyMMdd"));
                                else
                                    left_time = ld.to_garvitia_time();

                                new_struct.list_price.Add(new struct_time_price(left_time, Convert.ToDouble(tp), -1));

                                // The second point comes from right_time/bottom_price, and the
                                // third from third_point_time/third_point_price further down. Only
                                // the first point gets the candle date form, and the three times
                                // are not checked against each other.
                                long right_time = System.DateTime.Parse(child.SelectSingleNode("right_time").InnerText).to_garvitia_time();
                                String botp = child.SelectSingleNode("bottom_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(right_time, Convert.ToDouble(botp), -1));

                                long third_time = System.DateTime.Parse(child.SelectSingleNode("third_point_time").InnerText).to_garvitia_time();
                                String third_price = child.SelectSingleNode("third_point_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(third_time, Convert.ToDouble(third_price), -1));

                                new_struct.LineName = "平行线";
                                new_struct.LineType = "36";
                            }

                            else if (name == "PropertiesGraphics3LangLine")
                            {
                                // Wave drawings carry numbered points. The three-wave form reads
                                // points 1 to 4, the five-wave form 1 to 6 and the eight-wave form
                                // 1 to 9. Points are always stored in number order, and only point
                                // 1 gets the candle date form.
                                DateTime p1_time_node = System.DateTime.Parse(child.SelectSingleNode("point_1_time").InnerText);
                                String p1_price = child.SelectSingleNode("point_1_price").InnerText;

                                long left_time = 0;
                                if (is_candle_file)
                                    left_time = Convert.ToInt64(p1_time_node.ToString("yyyyMMdd"));
                                else
                                    left_time = p1_time_node.to_garvitia_time();

                                new_struct.list_price.Add(new struct_time_price(left_time, Convert.ToDouble(p1_price), -1));

                                long p2_time_node = System.DateTime.Parse(child.SelectSingleNode("point_2_time").InnerText).to_garvitia_time();
                                String p2_price = child.SelectSingleNode("point_2_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p2_time_node, Convert.ToDouble(p2_price), -1));

                                long p3_time_node = System.DateTime.Parse(child.SelectSingleNode("point_3_time").InnerText).to_garvitia_time();
                                String p3_price = child.SelectSingleNode("point_3_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p3_time_node, Convert.ToDouble(p3_price), -1));

                                long p4_time_node = System.DateTime.Parse(child.SelectSingleNode("point_4_time").InnerText).to_garvitia_time();
                                String p4_price = child.SelectSingleNode("point_4_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p4_time_node, Convert.ToDouble(p4_price), -1));

                                new_struct.LineName = "三浪线";
                                new_struct.LineType = "58";
                            }
                            else if (name == "PropertiesGraphics5LangLine")
                            {
                                DateTime p1_time_node = System.DateTime.Parse(child.SelectSingleNode("point_1_time").InnerText);
                                String p1_price = child.SelectSingleNode("point_1_price").InnerText;

                                long left_time = 0;
                                if (is_candle_file)
                                    left_time = Convert.ToInt64(p1_time_node.ToString("yyyyMMdd"));
                                else
                                    left_time = p1_time_node.to_garvitia_time();

                                new_struct.list_price.Add(new struct_time_price(left_time, Convert.ToDouble(p1_price), -1));

                                long p2_time_node = System.DateTime.Parse(child.SelectSingleNode("point_2_time").InnerText).to_garvitia_time();
                                String p2_price = child.SelectSingleNode("point_2_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p2_time_node, Convert.ToDouble(p2_price), -1));

                                long p3_time_node = System.DateTime.Parse(child.SelectSingleNode("point_3_time").InnerText).to_garvitia_time();
                                String p3_price = child.SelectSingleNode("point_3_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p3_time_node, Convert.ToDouble(p3_price), -1));

                                long p4_time_node = System.DateTime.Parse(child.SelectSingleNode("point_4_time").InnerText).to_garvitia_time();
                                String p4_price = child.SelectSingleNode("point_4_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p4_time_node, Convert.ToDouble(p4_price), -1));

                                long p5_time_node = System.DateTime.Parse(child.SelectSingleNode("point_5_time").InnerText).to_garvitia_time();
                                String p5_price = child.SelectSingleNode("point_5_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p5_time_node, Convert.ToDouble(p5_price), -1));

                                long p6_time_node = System.DateTime.Parse(child.SelectSingleNode("point_6_time").InnerText).to_garvitia_time();
                                String p6_price = child.SelectSingleNode("point_6_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p6_time_node, Convert.ToDouble(p6_price), -1));

                                new_struct.LineName = "五浪线";
                                new_struct.LineType = "57";
                            }

                            else if (name == "PropertiesGraphics8LangLine")
                            {
                                DateTime p1_time_node = System.DateTime.Parse(child.SelectSingleNode("point_1_time").InnerText);

                                long left_time = 0;
                                if (is_candle_file)
                                    left_time = Convert.ToInt64(p1_time_node.ToString("yyyyMMdd"));
                                else
                                    left_time = p1_time_node.to_garvitia_time();

                                // Here the price is read after the time conversion, unlike the
                                // other wave branches; the stored order of time and price is the
                                // same.
                                String p1_price = child.SelectSingleNode("point_1_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(left_time, Convert.ToDouble(p1_price), -1));

                                long p2_time_node = System.DateTime.Parse(child.SelectSingleNode("point_2_time").InnerText).to_garvitia_time();
                                String p2_price = child.SelectSingleNode("point_2_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p2_time_node, Convert.ToDouble(p2_price), -1));

                                long p3_time_node = System.DateTime.Parse(child.SelectSingleNode("point_3_time").InnerText).to_garvitia_time();
                                String p3_price = child.SelectSingleNode("point_3_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p3_time_node, Convert.ToDouble(p3_price), -1));

                                long p4_time_node = System.DateTime.Parse(child.SelectSingleNode("point_4_time").InnerText).to_garvitia_time();
                                String p4_price = child.SelectSingleNode("point_4_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p4_time_node, Convert.ToDouble(p4_price), -1));

                                long p5_time_node = System.DateTime.Parse(child.SelectSingleNode("point_5_time").InnerText).to_garvitia_time();
                                String p5_price = child.SelectSingleNode("point_5_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p5_time_node, Convert.ToDouble(p5_price), -1));

                                long p6_time_node = System.DateTime.Parse(child.SelectSingleNode("point_6_time").InnerText).to_garvitia_time();
                                String p6_price = child.SelectSingleNode("point_6_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p6_time_node, Convert.ToDouble(p6_price), -1));

                                long p7_time_node = System.DateTime.Parse(child.SelectSingleNode("point_7_time").InnerText).to_garvitia_time();
                                String p7_price = child.SelectSingleNode("point_7_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p7_time_node, Convert.ToDouble(p7_price), -1));

                                long p8_time_node = System.DateTime.Parse(child.SelectSingleNode("point_8_time").InnerText).to_garvitia_time();
                                String p8_price = child.SelectSingleNode("point_8_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p8_time_node, Convert.ToDouble(p8_price), -1));

                                // Point 9 is the last one; an element lacking any of the nine
                                // numbered time or price nodes stops the whole conversion.
                                long p9_time_node = System.DateTime.Parse(child.SelectSingleNode("point_9_time").InnerText).to_garvitia_time();
                                String p9_price = child.SelectSingleNode("point_9_price").InnerText;
                                new_struct.list_price.Add(new struct_time_price(p9_time_node, Convert.ToDouble(p9_price), -1));

                                new_struct.LineName = "八浪线";
                                new_struct.LineType = "56";
                            }
                            else
                            {
                                // Any other element name contributes nothing, so the output can
                                // hold fewer DrawLine elements than the input has drawings.
                                continue;
                            }

                            //线宽
                            new_struct.Width = "1";


                            //颜色
                            XmlNode color_node = child.SelectSingleNode("ObjectColor");
                            // Without an ObjectColor node the colour falls back to the fixed
                            // 65535. When the node is present, it must hold R, G and B children
                            // whose text parses as an integer.
                            if (color_node != null)
                            {
                                String R = color_node.SelectSingleNode("R").InnerText;
                                String G = color_node.SelectSingleNode("G").InnerText;
                                String B = color_node.SelectSingleNode("B").InnerText;

                                int dR = Convert.ToInt32(R);
                                int dG = Convert.ToInt32(G);
                                int dB = Convert.ToInt32(B);

                                // Packs the channels with blue highest and red lowest. For
                                // example, R=1, G=2, B=3 gives (3<<16)+(2<<8)+1 = 196608+512+1 =
                                // 197121, stored as decimal text.
                                new_struct.Color = ((dB << 16) + (dG << 8) + dR).ToString();
                            }
                            else
                                new_struct.Color = "65535";

                            new_struct.Show = "1";

                            // Structs are appended in input order, which becomes the order of the
                            // DrawLine elements in the output.
                            list_new_struct.Add(new_struct);
                        }
                    }
                }

                //新的结构生成新的文件
                System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                // The declaration names GB2312, and XmlDocument.Save encodes the file with the
                // encoding named in the declaration.
                xDoc.AppendChild(xDoc.CreateXmlDeclaration("1.0", "GB2312", ""));
                System.Xml.XmlElement xe_root = xDoc.CreateElement("DrawLineData");
                xDoc.AppendChild(xe_root);

                // Each collected struct becomes one DrawLine element under the DrawLineData root.
                foreach (new_draw_line_struct item in list_new_struct)
                {
                    System.Xml.XmlElement xe_root_child = xDoc.CreateElement("DrawLine");
                    xe_root.AppendChild(xe_root_child);

                    // Attributes are set in this fixed order. The Show attribute is a literal 1
                    // whatever new_struct.Show holds.
                    xe_root_child.SetAttribute("LineType", item.LineType);
                    xe_root_child.SetAttribute("LineName", item.LineName);
                    xe_root_child.SetAttribute("Width", item.Width);
                    xe_root_child.SetAttribute("Color", item.Color);
                    xe_root_child.SetAttribute("Show", "1");

                    // Only text annotations get TextContent. The name compared here is the one set
                    // by the Text branch, so changing that name in one place but not the other
                    // would drop the attribute.
                    if (item.LineName == "文字注释")
                        xe_root_child.SetAttribute("TextContent", item.TextContent);

                    // One KeyPoint per stored point, in the order the branch added them.
                    foreach (struct_time_price struct_item in item.list_price)
                    {
                        System.Xml.XmlElement xe_root_child_child = xDoc.CreateElement("KeyPoint");
                        xe_root_child.AppendChild(xe_root_child_child);

                        // XData is the stored time as decimal text, either yyyyMMdd or
                        // to_garvitia_time output depending on the point and file kind. YData is
                        // the price through double.ToString in the current culture, so 12.5 is
                        // written as 12.5 under a dot-decimal culture and as 12,5 under a comma
                        // one.
                        xe_root_child_child.SetAttribute("XData", struct_item.time.ToString());
                        xe_root_child_child.SetAttribute("YDataType", "20480");
                        xe_root_child_child.SetAttribute("YData", struct_item.price.ToString());
                        xe_root_child_child.SetAttribute("Active", "1");
                        xe_root_child_child.SetAttribute("OpenPrice", struct_item.open_price.ToString());
                        xe_root_child_child.SetAttribute("XTime", "0");
                    }

                    // Every DrawLine ends with the same DWIDColor and DWIDFont values, placed
                    // after its KeyPoint children.
                    System.Xml.XmlElement xe_color = xDoc.CreateElement("DWIDColor");
                    xe_root_child.AppendChild(xe_color);
                    xe_color.SetAttribute("Value", "30080");

                    System.Xml.XmlElement xe_Font = xDoc.CreateElement("DWIDFont");
                    xe_root_child.AppendChild(xe_Font);
                    xe_Font.SetAttribute("Value", "30209");
                }

                // Save replaces any file already at new_file_path. A run that collects nothing
                // still writes a file containing only the declaration and an empty DrawLineData
                // root.
                xDoc.Save(new_file_path);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        //线属性编辑窗体
        Popup m_popup;

        /// <summary>
        /// Returns one placement whose point is the work-area size scaled by DPI/96 minus the popup
        /// size, so the popup's bottom-right corner meets the work area's bottom-right corner.
        /// Example: a 1920×1040 work area at 144 DPI scales by 1.5 to 2880×1560, and a 300×200
        /// popup then gets the point (2580, 1360).
        /// </summary>
        public CustomPopupPlacement[] custom_popup_workarea_placement(Size popupSize, Size targetSize, Point offset)
        {
            // The int casts drop any fraction before scaling, so a work-area height of 1039.5 is
            // used as 1039.
            int screen_width = (int)SystemParameters.WorkArea.Width;
            int screen_height = (int)SystemParameters.WorkArea.Height;

            //在屏幕的右下角弹出
            System.Drawing.Graphics hDC = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
            float dpiX = hDC.DpiX;
            float dpiY = hDC.DpiY;
            hDC.Dispose();
            // PopupPrimaryAxis.None gives WPF no preferred axis to shift along if this placement
            // does not fit on screen.
            CustomPopupPlacement p_front_to_right = new CustomPopupPlacement(new Point(screen_width * dpiX / 96f - popupSize.Width, screen_height * dpiY / 96f - popupSize.Height), PopupPrimaryAxis.None);

            // Only this one placement is offered, so WPF has no alternative position to fall back
            // to.
            CustomPopupPlacement[] ttplaces = new CustomPopupPlacement[] { p_front_to_right };
            return ttplaces;
        }

    }
}
