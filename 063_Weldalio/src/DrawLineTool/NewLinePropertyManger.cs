/*
 * Keeps two cached sets of per-line-type drawing defaults in static fields. One is an editable
 * set, created or loaded through ConfigAccessor on first read and stored back by
 * SaveNewLinePropertyFile. The other is a read-only set parsed once from a JSON resource embedded
 * in the assembly. Both getters build their value under one shared lock, with a second null check,
 * so that threads racing on the first read do not each load a copy. SetNewLineProperty copies
 * style values from a drawn graphic into the editable set, keyed by the graphic's ID, and records
 * a per-type flag that GetPropertyApplyNewLineValue reads back. Edits stay in memory until
 * SaveNewLinePropertyFile is called.
 */
using Weldalio.DrawLineTool.Model;
using Weldalio.Util;
using System;
using System.IO;
using System.Reflection;
using static Jalsavan.Sdk.AppService;

namespace Weldalio.DrawLineTool
{
    /// <summary>
    /// 画线工具-新线默认属性管理类
    /// </summary>
    static class NewLinePropertyManger
    {

        /// <summary>
        /// Backing field for the editable set. It is null until the first read.
        /// LoadPropertyConfigFromFile replaces it as a whole, while SetNewLineProperty changes its
        /// member groups in place.
        /// </summary>
        private static NewDrawlineDefaultProperty _newDrawlineDefaultProperty;
        /// <summary>
        /// Backing field for the set parsed from the embedded JSON. Only the
        /// DrawlineDefaultProperty getter assigns it. It stays null after an empty read or an
        /// exception, so the next read of the getter tries the whole load again.
        /// </summary>
        private static NewDrawlineDefaultProperty _drawlineDefaultProperty;

        /// <summary>
        /// A single lock object is shared by both getters, so a thread building one set also holds
        /// up a thread doing first-time building of the other.
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// 新线默认属性,会一直更新
        /// </summary>
        public static NewDrawlineDefaultProperty NewDrawlineDefaultProperty
        {
            get
            {
                // The unlocked null test keeps every read after the first cheap, because it
                // returns the cached instance without taking the lock.
                if (_newDrawlineDefaultProperty == null)
                {

                    lock (locker)
                    {
                        // The test is repeated inside the lock. A thread that waited on the lock
                        // while another thread filled the field then skips loading a second time.
                        if (_newDrawlineDefaultProperty == null)
                        {

                            // If the config file exists, LoadPropertyConfigFromFile assigns the
                            // field itself, and that call runs while the lock is held. If the file
                            // is absent, a new default instance is built here instead.
                            if (File.Exists(DrawlineConfigSetting.NewDrawlineDefaultPropertyFilePath) == true)
                                LoadPropertyConfigFromFile();
                            else
                            {
                                // Fallback when no config file is present: a fresh instance is
                                // assigned to the field.
                                _newDrawlineDefaultProperty = new NewDrawlineDefaultProperty();
                                // InitListConfigs is invoked on the new instance while the lock is
                                // still held.
                                _newDrawlineDefaultProperty.InitListConfigs();
                            }

                        }
                    }
                }
                // The value can still be null if ConfigAccessor.Get returned null inside
                // LoadPropertyConfigFromFile. In that case the next read finds the field null and
                // goes through the load again.
                return _newDrawlineDefaultProperty;
            }
        }

        /// <summary>
        /// 画线Model的 默认属性， 也就是画线工具栏的按钮右键  选默认属性
        /// </summary>
        public static NewDrawlineDefaultProperty DrawlineDefaultProperty
        {
            // Lazily reads and parses the embedded JSON the first time it is asked, then hands out
            // the same cached instance on every later call. Any change a caller makes to the
            // returned object is therefore seen by all other callers.
            get
            {


                // The unlocked check lets calls after a successful parse return without locking.
                if (_drawlineDefaultProperty == null)
                {
                    lock (locker)
                    {
                        // The check is repeated under the shared lock so that only one waiting
                        // thread performs the resource read.
                        if (_drawlineDefaultProperty == null)
                        {
                            // Opening, reading and parsing all sit in one try block. A failure at
                            // any step is logged below and the field is left null rather than
                            // throwing to the caller.
                            try
                            {
                                // The local holds the raw JSON text so that it can be tested for
                                // emptiness before deserialization.
                                string _drawLineDefaultPropertyStr;
                                // The resource is found by a full manifest name fixed in code.
                                // That name is built from the default namespace and the folder
                                // path at build time, so moving or renaming the JSON file changes
                                // it. GetManifestResourceStream returns null for an unknown name;
                                // the StreamReader constructor then throws, and the catch block
                                // logs the exception.
                                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream($"Weldalio.DataVisualization.Component.DrawLineTool.DrawLineResources.DrawLineDefaultProperty.json"))
                                {
                                    // Both the reader and the stream are disposed when their using
                                    // blocks end, before the text is parsed.
                                    using (StreamReader reader = new StreamReader(stream))
                                    {
                                        // Seeks the underlying stream to its start so that
                                        // ReadToEnd returns the whole resource.
                                        reader.BaseStream.Seek(0, SeekOrigin.Begin);
                                        // Reads the entire resource as one string, decoded by
                                        // StreamReader's default encoding detection.
                                        _drawLineDefaultPropertyStr = reader.ReadToEnd();
                                    }

                                }
                                // Only non-empty text is deserialized into
                                // NewDrawlineDefaultProperty through JsonHelper. The parsed object
                                // becomes the cached value handed out from now on.
                                if (!string.IsNullOrEmpty(_drawLineDefaultPropertyStr))
                                    _drawlineDefaultProperty = JsonHelper.DeserializeObjectByString<NewDrawlineDefaultProperty>(_drawLineDefaultPropertyStr);
                                else
                                {
                                    // An empty resource is logged as missing and not parsed. The
                                    // field stays null, and the getter returns null this time.
                                    LogHelper.Quote.LogError($"Draw line default property file missing！");
                                }


                            }
                            catch (Exception ex)
                            {
                                // The exception is recorded and not rethrown, so callers of this
                                // getter must cope with a null result after any failed load.
                                APMLogger.AddQuoteExceptionAndLocal(ex);
                            }
                        }
                    }
                }

                // Returns the cached parse, or null when every attempt so far has failed or read
                // an empty resource.
                return _drawlineDefaultProperty;
            }
        }

        /// <summary>
        /// 当配置文件被修改后，即时加载
        /// </summary>
        public static void LoadPropertyConfigFromFile()
        {
            // Clears the cached set and replaces it with whatever ConfigAccessor.Get returns for
            // this type, passing null through as its argument. It is public and takes no lock, so
            // it can be called directly to reload after the config changes. Any edits made by
            // SetNewLineProperty that were not saved first are lost when the instance is replaced.
            _newDrawlineDefaultProperty = null;
            // If Get returns null, the field stays null and the next read of
            // NewDrawlineDefaultProperty runs the lazy load again.
            _newDrawlineDefaultProperty = ConfigAccessor.Get<NewDrawlineDefaultProperty>(null);
        }

        public static void SaveNewLinePropertyFile()
        {
            // Reads through the property rather than the field, so a first call loads or creates
            // the set before handing it to ConfigAccessor.Set. The second argument, null, is
            // passed as is.
            ConfigAccessor.Set<NewDrawlineDefaultProperty>(NewDrawlineDefaultProperty, null);
        }
        /// <summary>
        /// 当新线属性设置开启状态的情况下，对应的线属性控制应用关系是否开启
        /// </summary>
        /// <param name="id">线型id</param>
        /// <returns></returns>
        public static bool GetPropertyApplyNewLineValue(int id)
        {
            // Maps a line-type id to its property group and returns that group's
            // PropertyApplyNewLine flag. Reading NewDrawlineDefaultProperty here triggers the lazy
            // load on first use. Example: after SetNewLineProperty is called with an ArrowLine
            // graphic and false, passing the ArrowLine id returns false. It keeps returning false
            // until a later call passes true or the set is reloaded with another value.
            switch (id)
            {
                //趋势线、延长线
                case (int)DrawServiceType.ArrowLine: return NewDrawlineDefaultProperty.ArrowLine.PropertyApplyNewLine;
                //向下平行通道
                case (int)DrawServiceType.ChannelLine: return NewDrawlineDefaultProperty.ChannelLine.PropertyApplyNewLine;
                //黄金时间周期
                case (int)DrawServiceType.FibPeriodLine: return NewDrawlineDefaultProperty.FibPeriodLine.PropertyApplyNewLine;
                //射线
                case (int)DrawServiceType.HalfLine: return NewDrawlineDefaultProperty.HalfLine.PropertyApplyNewLine;
                //水平线
                case (int)DrawServiceType.HorizonLine: return NewDrawlineDefaultProperty.HorizonLine.PropertyApplyNewLine;
                //重要转折点
                case (int)DrawServiceType.Lang3Line: return NewDrawlineDefaultProperty.Lang3Line.PropertyApplyNewLine;
                //非重要转折点
                case (int)DrawServiceType.Lang5Line: return NewDrawlineDefaultProperty.Lang5Line.PropertyApplyNewLine;
                //较小转折点
                case (int)DrawServiceType.Lang8Line: return NewDrawlineDefaultProperty.Lang8Line.PropertyApplyNewLine;
                //线段
                case (int)DrawServiceType.Line: return NewDrawlineDefaultProperty.Line.PropertyApplyNewLine;
                //平行线
                case (int)DrawServiceType.ParallelLine: return NewDrawlineDefaultProperty.ParallelLine.PropertyApplyNewLine;
                //周期线
                case (int)DrawServiceType.PeriodLine: return NewDrawlineDefaultProperty.PeriodLine.PropertyApplyNewLine;
                //直线
                case (int)DrawServiceType.StraightLine: return NewDrawlineDefaultProperty.StraightLine.PropertyApplyNewLine;
                //垂直线
                case (int)DrawServiceType.VerticalLine: return NewDrawlineDefaultProperty.VerticalLine.PropertyApplyNewLine;
                //路径
                case (int)DrawServiceType.PathLine: return NewDrawlineDefaultProperty.PathLine.PropertyApplyNewLine;
                //篱笆
                case (int)DrawServiceType.FenceLine: return NewDrawlineDefaultProperty.FenceLine.PropertyApplyNewLine;
                //涂抹
                case (int)DrawServiceType.Graffiti: return NewDrawlineDefaultProperty.Graffiti.PropertyApplyNewLine;
                //线性回归通道
                case (int)DrawServiceType.RegressionLine: return NewDrawlineDefaultProperty.RegressionLine.PropertyApplyNewLine;
                //振幅标尺
                case (int)DrawServiceType.AmplitudeRuler: return NewDrawlineDefaultProperty.AmplitudeRuler.PropertyApplyNewLine;
                //椭圆
                case (int)DrawServiceType.Ellipse: return NewDrawlineDefaultProperty.Ellipse.PropertyApplyNewLine;
                //方形矩形
                case (int)DrawServiceType.RectangleLine: return NewDrawlineDefaultProperty.RectangleLine.PropertyApplyNewLine;
                //时间标尺
                case (int)DrawServiceType.TimeRuler: return NewDrawlineDefaultProperty.TimeRuler.PropertyApplyNewLine;
                //矩形框线
                case (int)DrawServiceType.NewBoxLine: return NewDrawlineDefaultProperty.NewBoxLine.PropertyApplyNewLine;
                //圆圈
                case (int)DrawServiceType.TrueCircle: return NewDrawlineDefaultProperty.TrueCircle.PropertyApplyNewLine;
                //正三角线
                case (int)DrawServiceType.TriangleLine: return NewDrawlineDefaultProperty.TriangleLine.PropertyApplyNewLine;
                //标记通道
                case (int)DrawServiceType.FlagChannel: return NewDrawlineDefaultProperty.FlagChannel.PropertyApplyNewLine;
                //文本
                case (int)DrawServiceType.Text: return NewDrawlineDefaultProperty.Text.PropertyApplyNewLine;
                //标注文本
                case (int)DrawServiceType.Callout: return NewDrawlineDefaultProperty.Callout.PropertyApplyNewLine;
                //向上箭头
                case (int)DrawServiceType.ArrowMarkUp: return NewDrawlineDefaultProperty.ArrowMarkUp.PropertyApplyNewLine;
                //箭头
                case (int)DrawServiceType.ArrowMarker: return NewDrawlineDefaultProperty.ArrowMarker.PropertyApplyNewLine;
                //向下箭头
                case (int)DrawServiceType.ArrowMarkDown: return NewDrawlineDefaultProperty.ArrowMarkDown.PropertyApplyNewLine;
                //波浪标尺
                case (int)DrawServiceType.WaveRuler: return NewDrawlineDefaultProperty.WaveRuler.PropertyApplyNewLine;
                //江恩角度
                case (int)DrawServiceType.JiangEnAngleLine: return NewDrawlineDefaultProperty.JiangEnAngleLine.PropertyApplyNewLine;
                //黄金分割
                case (int)DrawServiceType.GoldenSectionLine: return NewDrawlineDefaultProperty.GoldenSectionLine.PropertyApplyNewLine;
                //速度阻力线
                case (int)DrawServiceType.SpeedResistance: return NewDrawlineDefaultProperty.SpeedResistance.PropertyApplyNewLine;
                //安德鲁斯分叉线
                case (int)DrawServiceType.AndrewPichforkLine: return NewDrawlineDefaultProperty.AndrewPichforkLine.PropertyApplyNewLine;
                //阻力弧线
                case (int)DrawServiceType.ResistanceArchLine: return NewDrawlineDefaultProperty.ResistanceArchLine.PropertyApplyNewLine;
                //目标测算线
                case (int)DrawServiceType.TargetMeasureLine: return NewDrawlineDefaultProperty.TargetMeasureLine.PropertyApplyNewLine;
                //百分比线
                case (int)DrawServiceType.PercentageLine: return NewDrawlineDefaultProperty.PercentageLine.PropertyApplyNewLine;
                //多头盈亏
                case (int)DrawServiceType.BullProfitLoss: return NewDrawlineDefaultProperty.BullProfitLoss.PropertyApplyNewLine;
                //空头盈亏
                case (int)DrawServiceType.BearProfitLoss: return NewDrawlineDefaultProperty.BearProfitLoss.PropertyApplyNewLine;
                // Ids with no case return true, so any line type missing from this switch counts
                // as applying new-line defaults. The ids listed here are the same forty that
                // SetNewLineProperty handles.
                default: return true;

            }
        }

        /// <summary>
        /// 将画线对象设置为新线属性  包括线的所有属性：线、背景、文字等属性
        /// </summary>
        /// <param name="graphic"></param>
        public static void SetNewLineProperty(Graphics.GraphicsBase graphic, bool newLineApply)
        {
            // Dispatches on the graphic's numeric ID. An ID with no case changes nothing, not even
            // a flag. Every case follows the same pattern. It first stores newLineApply as the
            // group's PropertyApplyNewLine flag. If the flag is false it stops, so the values
            // saved earlier for that line type are kept. Otherwise it copies the graphic's current
            // style onto the group. Nothing is persisted here; SaveNewLinePropertyFile must be
            // called afterwards.
            switch (graphic.ID)
            {

                // A trend or extension line copies the four line-style values plus extension and
                // arrow flags for both ends. Example: a graphic with LineThickness 2 and
                // IsArrowEnd true stores ArrowLine.LineThickness 2 and ArrowLine.IsArrowEnd true.
                case ((int)DrawServiceType.ArrowLine):
                    NewDrawlineDefaultProperty.ArrowLine.PropertyApplyNewLine = newLineApply;
                    // With false, only the flag above changes. The brush, opacity, thickness and
                    // other values already stored for this type stay as they were.
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.ArrowLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.ArrowLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.ArrowLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.ArrowLine.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.ArrowLine.IsExtendStart = graphic.IsExtendStart;
                    NewDrawlineDefaultProperty.ArrowLine.IsExtendEnd = graphic.IsExtendEnd;
                    NewDrawlineDefaultProperty.ArrowLine.IsArrowStart = graphic.IsArrowStart;
                    NewDrawlineDefaultProperty.ArrowLine.IsArrowEnd = graphic.IsArrowEnd;

                    break;
                // A parallel channel copies only the line brush, opacity, thickness and dash type.
                case ((int)DrawServiceType.ChannelLine):
                    NewDrawlineDefaultProperty.ChannelLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.ChannelLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.ChannelLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.ChannelLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.ChannelLine.DashLineType = graphic.DashLineType;
                    break;
                // A ray stores the same fields as the trend line: line style plus start and end
                // extension and arrow flags.
                case ((int)DrawServiceType.HalfLine):
                    NewDrawlineDefaultProperty.HalfLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.HalfLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.HalfLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.HalfLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.HalfLine.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.HalfLine.IsExtendStart = graphic.IsExtendStart;
                    NewDrawlineDefaultProperty.HalfLine.IsExtendEnd = graphic.IsExtendEnd;
                    NewDrawlineDefaultProperty.HalfLine.IsArrowStart = graphic.IsArrowStart;
                    NewDrawlineDefaultProperty.HalfLine.IsArrowEnd = graphic.IsArrowEnd;

                    break;
                // A horizontal line copies line style plus the left and right extension flags.
                case ((int)DrawServiceType.HorizonLine):
                    NewDrawlineDefaultProperty.HorizonLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.HorizonLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.HorizonLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.HorizonLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.HorizonLine.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.HorizonLine.IsExtendLeftLine = graphic.IsExtendLeftLine;
                    NewDrawlineDefaultProperty.HorizonLine.IsExtendRightLine = graphic.IsExtendRightLine;
                    break;
                // A vertical line copies line style plus the up and down extension flags in place
                // of left and right.
                case ((int)DrawServiceType.VerticalLine):
                    NewDrawlineDefaultProperty.VerticalLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.VerticalLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.VerticalLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.VerticalLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.VerticalLine.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.VerticalLine.IsExtendUpLine = graphic.IsExtendUpLine;
                    NewDrawlineDefaultProperty.VerticalLine.IsExtendDownLine = graphic.IsExtendDownLine;
                    break;
                // IsShowTextMark on the graphic is nullable. Null is stored as false, so a graphic
                // that never set it turns labels off in the stored defaults, while true and false
                // are kept as given.
                case ((int)DrawServiceType.Lang3Line):
                    NewDrawlineDefaultProperty.Lang3Line.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.Lang3Line.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.Lang3Line.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.Lang3Line.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.Lang3Line.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.Lang3Line.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;

                    break;
                // Same fields and the same null-to-false label rule as the case above.
                case ((int)DrawServiceType.Lang5Line):
                    NewDrawlineDefaultProperty.Lang5Line.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.Lang5Line.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.Lang5Line.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.Lang5Line.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.Lang5Line.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.Lang5Line.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;

                    break;
                // Same fields and the same null-to-false label rule as the two cases above.
                case ((int)DrawServiceType.Lang8Line):
                    NewDrawlineDefaultProperty.Lang8Line.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.Lang8Line.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.Lang8Line.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.Lang8Line.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.Lang8Line.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.Lang8Line.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;

                    break;
                // A line segment copies line style plus extension and arrow flags at both ends,
                // like the trend line.
                case ((int)DrawServiceType.Line):
                    NewDrawlineDefaultProperty.Line.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.Line.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.Line.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.Line.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.Line.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.Line.IsExtendStart = graphic.IsExtendStart;
                    NewDrawlineDefaultProperty.Line.IsExtendEnd = graphic.IsExtendEnd;
                    NewDrawlineDefaultProperty.Line.IsArrowStart = graphic.IsArrowStart;
                    NewDrawlineDefaultProperty.Line.IsArrowEnd = graphic.IsArrowEnd;
                    break;
                // A straight line stores the same fields as the segment above.
                case ((int)DrawServiceType.StraightLine):
                    NewDrawlineDefaultProperty.StraightLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.StraightLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.StraightLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.StraightLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.StraightLine.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.StraightLine.IsExtendStart = graphic.IsExtendStart;
                    NewDrawlineDefaultProperty.StraightLine.IsExtendEnd = graphic.IsExtendEnd;
                    NewDrawlineDefaultProperty.StraightLine.IsArrowStart = graphic.IsArrowStart;
                    NewDrawlineDefaultProperty.StraightLine.IsArrowEnd = graphic.IsArrowEnd;
                    break;
                // A parallel line copies only the four line-style values.
                case ((int)DrawServiceType.ParallelLine):
                    NewDrawlineDefaultProperty.ParallelLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.ParallelLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.ParallelLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.ParallelLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.ParallelLine.DashLineType = graphic.DashLineType;

                    break;
                // A period line copies line style plus the label flag, with null read as false.
                case ((int)DrawServiceType.PeriodLine):
                    NewDrawlineDefaultProperty.PeriodLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.PeriodLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.PeriodLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.PeriodLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.PeriodLine.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.PeriodLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;
                    break;
                // The same fields as the period line, stored under the FibPeriodLine group.
                case ((int)DrawServiceType.FibPeriodLine):
                    NewDrawlineDefaultProperty.FibPeriodLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.FibPeriodLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.FibPeriodLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.FibPeriodLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.FibPeriodLine.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.FibPeriodLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;
                    break;
                // An ellipse copies line style and the fill: background brush, opacity and the
                // BackgroundVisible switch.
                case ((int)DrawServiceType.Ellipse):
                    NewDrawlineDefaultProperty.Ellipse.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.Ellipse.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.Ellipse.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.Ellipse.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.Ellipse.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.Ellipse.BackgroundBrushKey = graphic.BackgroundBrushKey;
                    NewDrawlineDefaultProperty.Ellipse.BackgroundOpacity = graphic.BackgroundOpacity;
                    NewDrawlineDefaultProperty.Ellipse.BackgroundVisible = graphic.BackgroundVisible;

                    break;
                // A rectangle stores the same line and fill fields as the ellipse.
                case ((int)DrawServiceType.RectangleLine):
                    NewDrawlineDefaultProperty.RectangleLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.RectangleLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.RectangleLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.RectangleLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.RectangleLine.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.RectangleLine.BackgroundBrushKey = graphic.BackgroundBrushKey;
                    NewDrawlineDefaultProperty.RectangleLine.BackgroundOpacity = graphic.BackgroundOpacity;
                    NewDrawlineDefaultProperty.RectangleLine.BackgroundVisible = graphic.BackgroundVisible;
                    break;
                // An up-arrow marker keeps no line style. It stores font brush, family, size, bold
                // and underline, plus background brush and opacity, but no BackgroundVisible
                // value.
                case ((int)DrawServiceType.ArrowMarkUp):
                    NewDrawlineDefaultProperty.ArrowMarkUp.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    // The as-cast exposes the text members on GraphicsTextBase. The font and
                    // background values below are all read through this typed reference.
                    var graphic1 = graphic as Graphics.GraphicsTextBase;
                    NewDrawlineDefaultProperty.ArrowMarkUp.TextFontBrushKey = graphic1.TextFontBrushKey;
                    NewDrawlineDefaultProperty.ArrowMarkUp.TextFontFamilyName = graphic1.TextFontFamilyName;
                    NewDrawlineDefaultProperty.ArrowMarkUp.TextFontSize = graphic1.TextFontSize;
                    NewDrawlineDefaultProperty.ArrowMarkUp.TextBold = graphic1.TextBold;
                    NewDrawlineDefaultProperty.ArrowMarkUp.TextUnderline = graphic1.TextUnderline;
                    NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundBrushKey = graphic1.BackgroundBrushKey;
                    NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundOpacity = graphic1.BackgroundOpacity;

                    break;
                // A down-arrow marker stores the same text and background fields as the up-arrow
                // case.
                case ((int)DrawServiceType.ArrowMarkDown):
                    NewDrawlineDefaultProperty.ArrowMarkDown.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    var graphic2 = graphic as Graphics.GraphicsTextBase;
                    NewDrawlineDefaultProperty.ArrowMarkDown.TextFontBrushKey = graphic2.TextFontBrushKey;
                    NewDrawlineDefaultProperty.ArrowMarkDown.TextFontFamilyName = graphic2.TextFontFamilyName;
                    NewDrawlineDefaultProperty.ArrowMarkDown.TextFontSize = graphic2.TextFontSize;
                    NewDrawlineDefaultProperty.ArrowMarkDown.TextBold = graphic2.TextBold;
                    NewDrawlineDefaultProperty.ArrowMarkDown.TextUnderline = graphic2.TextUnderline;
                    // The background values are read through graphic rather than graphic2. Both
                    // refer to the same object, so the stored values are the same either way.
                    NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundBrushKey = graphic.BackgroundBrushKey;
                    NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundOpacity = graphic.BackgroundOpacity;
                    break;
                // A plain arrow marker stores the same text and background fields as the other two
                // arrow markers.
                case ((int)DrawServiceType.ArrowMarker):
                    NewDrawlineDefaultProperty.ArrowMarker.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    var graphic3 = graphic as Graphics.GraphicsTextBase;
                    NewDrawlineDefaultProperty.ArrowMarker.TextFontBrushKey = graphic3.TextFontBrushKey;
                    NewDrawlineDefaultProperty.ArrowMarker.TextFontFamilyName = graphic3.TextFontFamilyName;
                    NewDrawlineDefaultProperty.ArrowMarker.TextFontSize = graphic3.TextFontSize;
                    NewDrawlineDefaultProperty.ArrowMarker.TextBold = graphic3.TextBold;
                    NewDrawlineDefaultProperty.ArrowMarker.TextUnderline = graphic3.TextUnderline;
                    NewDrawlineDefaultProperty.ArrowMarker.BackgroundBrushKey = graphic.BackgroundBrushKey;
                    NewDrawlineDefaultProperty.ArrowMarker.BackgroundOpacity = graphic.BackgroundOpacity;
                    break;
                // A golden-section line copies brush, opacity and thickness. It then passes the
                // graphic, viewed as GraphicsMultiScaleLinesBase, to the group's
                // UpdateLineConfigs, and also stores the label and left/right extension flags. No
                // DashLineType is copied here, so the stored dash type keeps its previous value.
                case ((int)DrawServiceType.GoldenSectionLine):
                    NewDrawlineDefaultProperty.GoldenSectionLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.GoldenSectionLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.GoldenSectionLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.GoldenSectionLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.GoldenSectionLine.UpdateLineConfigs(graphic as Graphics.GraphicsMultiScaleLinesBase);
                    NewDrawlineDefaultProperty.GoldenSectionLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;
                    NewDrawlineDefaultProperty.GoldenSectionLine.IsExtendLeftLine = graphic.IsExtendLeftLine;
                    NewDrawlineDefaultProperty.GoldenSectionLine.IsExtendRightLine = graphic.IsExtendRightLine;
                    break;
                // A percentage line stores the same kinds of values as the golden-section case,
                // again without a dash type. Here the label flag is written before
                // UpdateLineConfigs is called.
                case ((int)DrawServiceType.PercentageLine):
                    NewDrawlineDefaultProperty.PercentageLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.PercentageLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.PercentageLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.PercentageLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.PercentageLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;
                    NewDrawlineDefaultProperty.PercentageLine.UpdateLineConfigs(graphic as Graphics.GraphicsMultiScaleLinesBase);
                    NewDrawlineDefaultProperty.PercentageLine.IsExtendLeftLine = graphic.IsExtendLeftLine;
                    NewDrawlineDefaultProperty.PercentageLine.IsExtendRightLine = graphic.IsExtendRightLine;
                    break;
                // A Gann angle line copies line style including dash type, the per-scale line
                // configs and the label flag. It has no extension flags.
                case ((int)DrawServiceType.JiangEnAngleLine):
                    NewDrawlineDefaultProperty.JiangEnAngleLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.JiangEnAngleLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.JiangEnAngleLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.JiangEnAngleLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.JiangEnAngleLine.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.JiangEnAngleLine.UpdateLineConfigs(graphic as Graphics.GraphicsMultiScaleLinesBase);
                    NewDrawlineDefaultProperty.JiangEnAngleLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;
                    break;
                // A speed-resistance line copies brush, opacity, thickness, the scale configs and
                // the label flag. It has no dash type and no extension flags.
                case ((int)DrawServiceType.SpeedResistance):
                    NewDrawlineDefaultProperty.SpeedResistance.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.SpeedResistance.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.SpeedResistance.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.SpeedResistance.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.SpeedResistance.UpdateLineConfigs(graphic as Graphics.GraphicsMultiScaleLinesBase);
                    NewDrawlineDefaultProperty.SpeedResistance.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;
                    break;
                // A pitchfork uses a single IsExtendLine flag instead of left/right ones. It
                // stores no label flag and no dash type.
                case ((int)DrawServiceType.AndrewPichforkLine):
                    NewDrawlineDefaultProperty.AndrewPichforkLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.AndrewPichforkLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.AndrewPichforkLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.AndrewPichforkLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.AndrewPichforkLine.UpdateLineConfigs(graphic as Graphics.GraphicsMultiScaleLinesBase);
                    NewDrawlineDefaultProperty.AndrewPichforkLine.IsExtendLine = graphic.IsExtendLine;
                    break;
                // A resistance arc copies line style with dash type, the scale configs and the
                // label flag.
                case ((int)DrawServiceType.ResistanceArchLine):
                    NewDrawlineDefaultProperty.ResistanceArchLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.ResistanceArchLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.ResistanceArchLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.ResistanceArchLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.ResistanceArchLine.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.ResistanceArchLine.UpdateLineConfigs(graphic as Graphics.GraphicsMultiScaleLinesBase);
                    NewDrawlineDefaultProperty.ResistanceArchLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;
                    break;
                // A target measure line copies brush, opacity, thickness, the scale configs, the
                // label flag and left/right extension. It has no dash type.
                case ((int)DrawServiceType.TargetMeasureLine):
                    NewDrawlineDefaultProperty.TargetMeasureLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.TargetMeasureLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.TargetMeasureLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.TargetMeasureLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.TargetMeasureLine.UpdateLineConfigs(graphic as Graphics.GraphicsMultiScaleLinesBase);
                    NewDrawlineDefaultProperty.TargetMeasureLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;
                    NewDrawlineDefaultProperty.TargetMeasureLine.IsExtendLeftLine = graphic.IsExtendLeftLine;
                    NewDrawlineDefaultProperty.TargetMeasureLine.IsExtendRightLine = graphic.IsExtendRightLine;
                    break;
                // A regression channel copies brush, opacity, thickness, the scale configs and
                // left/right extension. It stores neither a dash type nor a label flag.
                case ((int)DrawServiceType.RegressionLine):
                    NewDrawlineDefaultProperty.RegressionLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.RegressionLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.RegressionLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.RegressionLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.RegressionLine.UpdateLineConfigs(graphic as Graphics.GraphicsMultiScaleLinesBase);
                    NewDrawlineDefaultProperty.RegressionLine.IsExtendLeftLine = graphic.IsExtendLeftLine;
                    NewDrawlineDefaultProperty.RegressionLine.IsExtendRightLine = graphic.IsExtendRightLine;
                    break;
                // Freehand drawing copies only the four line-style values.
                case ((int)DrawServiceType.Graffiti):
                    NewDrawlineDefaultProperty.Graffiti.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.Graffiti.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.Graffiti.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.Graffiti.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.Graffiti.DashLineType = graphic.DashLineType;
                    break;
                // A box line stores the same line and fill fields as the rectangle.
                case ((int)DrawServiceType.NewBoxLine):
                    NewDrawlineDefaultProperty.NewBoxLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.NewBoxLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.NewBoxLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.NewBoxLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.NewBoxLine.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.NewBoxLine.BackgroundBrushKey = graphic.BackgroundBrushKey;
                    NewDrawlineDefaultProperty.NewBoxLine.BackgroundOpacity = graphic.BackgroundOpacity;
                    NewDrawlineDefaultProperty.NewBoxLine.BackgroundVisible = graphic.BackgroundVisible;

                    break;
                // A circle stores the same line and fill fields as the ellipse.
                case ((int)DrawServiceType.TrueCircle):
                    NewDrawlineDefaultProperty.TrueCircle.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.TrueCircle.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.TrueCircle.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.TrueCircle.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.TrueCircle.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.TrueCircle.BackgroundBrushKey = graphic.BackgroundBrushKey;
                    NewDrawlineDefaultProperty.TrueCircle.BackgroundOpacity = graphic.BackgroundOpacity;
                    NewDrawlineDefaultProperty.TrueCircle.BackgroundVisible = graphic.BackgroundVisible;

                    break;
                // A triangle copies line style and fill like the rectangle, and adds the label
                // flag with null read as false.
                case ((int)DrawServiceType.TriangleLine):
                    NewDrawlineDefaultProperty.TriangleLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.TriangleLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.TriangleLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.TriangleLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.TriangleLine.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.TriangleLine.BackgroundBrushKey = graphic.BackgroundBrushKey;
                    NewDrawlineDefaultProperty.TriangleLine.BackgroundOpacity = graphic.BackgroundOpacity;
                    NewDrawlineDefaultProperty.TriangleLine.BackgroundVisible = graphic.BackgroundVisible;
                    NewDrawlineDefaultProperty.TriangleLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;

                    break;
                // A flag channel stores the same line, fill and label fields as the triangle.
                case ((int)DrawServiceType.FlagChannel):
                    NewDrawlineDefaultProperty.FlagChannel.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.FlagChannel.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.FlagChannel.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.FlagChannel.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.FlagChannel.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.FlagChannel.BackgroundBrushKey = graphic.BackgroundBrushKey;
                    NewDrawlineDefaultProperty.FlagChannel.BackgroundOpacity = graphic.BackgroundOpacity;
                    NewDrawlineDefaultProperty.FlagChannel.BackgroundVisible = graphic.BackgroundVisible;
                    NewDrawlineDefaultProperty.FlagChannel.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;
                    break;
                // A text box copies font settings from the text view and background with its
                // visibility switch. Its frame settings come from the line fields further down.
                case ((int)DrawServiceType.Text):
                    NewDrawlineDefaultProperty.Text.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    var graphic4 = graphic as Graphics.GraphicsTextBase;
                    NewDrawlineDefaultProperty.Text.TextFontBrushKey = graphic4.TextFontBrushKey;
                    NewDrawlineDefaultProperty.Text.TextFontFamilyName = graphic4.TextFontFamilyName;
                    NewDrawlineDefaultProperty.Text.TextFontSize = graphic4.TextFontSize;
                    NewDrawlineDefaultProperty.Text.TextBold = graphic4.TextBold;
                    NewDrawlineDefaultProperty.Text.TextUnderline = graphic4.TextUnderline;

                    NewDrawlineDefaultProperty.Text.BackgroundBrushKey = graphic.BackgroundBrushKey;
                    NewDrawlineDefaultProperty.Text.BackgroundOpacity = graphic.BackgroundOpacity;
                    NewDrawlineDefaultProperty.Text.BackgroundVisible = graphic.BackgroundVisible;


                    // The graphic's line fields become the text frame: LineBrushKey, LineOpacity,
                    // LineThickness and DashLineType go into the matching Border values. Example:
                    // text drawn with LineThickness 1.5 stores Text.BorderThickness 1.5.
                    // BorderVisible comes from the text view.
                    NewDrawlineDefaultProperty.Text.BorderBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.Text.BorderOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.Text.BorderThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.Text.BorderDashType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.Text.BorderVisible = graphic4.BorderVisible;
                    break;
                // A callout stores the same font, background and border mapping as the text box.
                case ((int)DrawServiceType.Callout):
                    NewDrawlineDefaultProperty.Callout.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    var graphic5 = graphic as Graphics.GraphicsTextBase;
                    NewDrawlineDefaultProperty.Callout.TextFontBrushKey = graphic5.TextFontBrushKey;
                    NewDrawlineDefaultProperty.Callout.TextFontFamilyName = graphic5.TextFontFamilyName;
                    NewDrawlineDefaultProperty.Callout.TextFontSize = graphic5.TextFontSize;
                    NewDrawlineDefaultProperty.Callout.TextBold = graphic5.TextBold;
                    NewDrawlineDefaultProperty.Callout.TextUnderline = graphic5.TextUnderline;

                    NewDrawlineDefaultProperty.Callout.BackgroundBrushKey = graphic.BackgroundBrushKey;
                    NewDrawlineDefaultProperty.Callout.BackgroundOpacity = graphic.BackgroundOpacity;
                    NewDrawlineDefaultProperty.Callout.BackgroundVisible = graphic.BackgroundVisible;


                    // As for the text box, the line fields become the frame.
                    // Callout.BorderThickness takes the graphic's LineThickness, and BorderVisible
                    // comes from the text view.
                    NewDrawlineDefaultProperty.Callout.BorderBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.Callout.BorderOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.Callout.BorderThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.Callout.BorderDashType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.Callout.BorderVisible = graphic5.BorderVisible;
                    break;
                // A wave ruler copies line style with dash type, the scale configs, the label flag
                // and left/right extension.
                case ((int)DrawServiceType.WaveRuler):
                    NewDrawlineDefaultProperty.WaveRuler.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.WaveRuler.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.WaveRuler.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.WaveRuler.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.WaveRuler.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.WaveRuler.UpdateLineConfigs(graphic as Graphics.GraphicsMultiScaleLinesBase);
                    NewDrawlineDefaultProperty.WaveRuler.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;
                    NewDrawlineDefaultProperty.WaveRuler.IsExtendLeftLine = graphic.IsExtendLeftLine;
                    NewDrawlineDefaultProperty.WaveRuler.IsExtendRightLine = graphic.IsExtendRightLine;

                    break;
                // An amplitude ruler copies line style, fill with its visibility switch, and
                // left/right extension. It has no label flag.
                case ((int)DrawServiceType.AmplitudeRuler):
                    NewDrawlineDefaultProperty.AmplitudeRuler.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.AmplitudeRuler.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.AmplitudeRuler.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.AmplitudeRuler.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.AmplitudeRuler.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.AmplitudeRuler.BackgroundBrushKey = graphic.BackgroundBrushKey;
                    NewDrawlineDefaultProperty.AmplitudeRuler.BackgroundOpacity = graphic.BackgroundOpacity;
                    NewDrawlineDefaultProperty.AmplitudeRuler.BackgroundVisible = graphic.BackgroundVisible;
                    NewDrawlineDefaultProperty.AmplitudeRuler.IsExtendLeftLine = graphic.IsExtendLeftLine;
                    NewDrawlineDefaultProperty.AmplitudeRuler.IsExtendRightLine = graphic.IsExtendRightLine;
                    break;
                // A fence line copies only the four line-style values.
                case ((int)DrawServiceType.FenceLine):
                    NewDrawlineDefaultProperty.FenceLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.FenceLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.FenceLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.FenceLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.FenceLine.DashLineType = graphic.DashLineType;
                    break;
                // A time ruler copies line style and fill, with up/down extension instead of
                // left/right.
                case ((int)DrawServiceType.TimeRuler):
                    NewDrawlineDefaultProperty.TimeRuler.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.TimeRuler.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.TimeRuler.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.TimeRuler.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.TimeRuler.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.TimeRuler.BackgroundBrushKey = graphic.BackgroundBrushKey;
                    NewDrawlineDefaultProperty.TimeRuler.BackgroundOpacity = graphic.BackgroundOpacity;
                    NewDrawlineDefaultProperty.TimeRuler.BackgroundVisible = graphic.BackgroundVisible;
                    NewDrawlineDefaultProperty.TimeRuler.IsExtendUpLine = graphic.IsExtendUpLine;
                    NewDrawlineDefaultProperty.TimeRuler.IsExtendDownLine = graphic.IsExtendDownLine;
                    break;
                // A path line copies line style plus the label flag, with null read as false.
                case ((int)DrawServiceType.PathLine):
                    NewDrawlineDefaultProperty.PathLine.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.PathLine.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.PathLine.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.PathLine.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.PathLine.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.PathLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;
                    break;
                // A long profit/loss graphic copies line style with dash type, the scale configs,
                // the label flag and left/right extension.
                case ((int)DrawServiceType.BullProfitLoss):
                    NewDrawlineDefaultProperty.BullProfitLoss.PropertyApplyNewLine = newLineApply;
                    if (!newLineApply) break;
                    NewDrawlineDefaultProperty.BullProfitLoss.LineBrushKey = graphic.LineBrushKey;
                    NewDrawlineDefaultProperty.BullProfitLoss.LineOpacity = graphic.LineOpacity;
                    NewDrawlineDefaultProperty.BullProfitLoss.LineThickness = graphic.LineThickness;
                    NewDrawlineDefaultProperty.BullProfitLoss.DashLineType = graphic.DashLineType;
                    NewDrawlineDefaultProperty.BullProfitLoss.UpdateLineConfigs(graphic as Graphics.GraphicsMultiScaleLinesBase);
                    NewDrawlineDefaultProperty.BullProfitLoss.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;
                    NewDrawlineDefaultProperty.BullProfitLoss.IsExtendLeftLine = graphic.IsExtendLeftLine;
                    NewDrawlineDefaultProperty.BullProfitLoss.IsExtendRightLine = graphic.IsExtendRightLine;
                    break;
                // A short profit/loss graphic stores the same fields as the long one. The copy is
                // wrapped in an if block instead of breaking early, with the same effect: false
                // changes only the flag.
                case ((int)DrawServiceType.BearProfitLoss):
                    NewDrawlineDefaultProperty.BearProfitLoss.PropertyApplyNewLine = newLineApply;
                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.BearProfitLoss.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.BearProfitLoss.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.BearProfitLoss.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.BearProfitLoss.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.BearProfitLoss.UpdateLineConfigs(graphic as Graphics.GraphicsMultiScaleLinesBase);
                        NewDrawlineDefaultProperty.BearProfitLoss.IsShowTextMark = graphic.IsShowTextMark == null ? false : graphic.IsShowTextMark.Value;
                        NewDrawlineDefaultProperty.BearProfitLoss.IsExtendLeftLine = graphic.IsExtendLeftLine;
                        NewDrawlineDefaultProperty.BearProfitLoss.IsExtendRightLine = graphic.IsExtendRightLine;
                    }
                    // Reached for both true and false, so the flag written above is the only
                    // change when newLineApply is false.
                    break;

            }




        }
    }
}
