/*
 * Keeps one shared set of default drawing styles per line tool, loads it lazily from a JSON
 * settings file, and writes it back on request. The NewDrawlineDefaultProperty getter builds the
 * instance on first use, either by reading DrawlineConfigSetting.DrawlineDefaultPropertyFilePath
 * through LoadPropertyConfigFromFile or by creating a new object and calling InitListConfigs.
 * GetPropertyApplyNewLineValue and SetNewLineProperty dispatch on a MessageCommandID to pick one
 * tool's group inside that instance. They read or update that group's PropertyApplyNewLine flag
 * and, when the flag is set, copy a drawn graphic's style into the group. Changes stay in memory
 * until SaveNewLinePropertyFile serializes whatever instance the getter returns.
 */
using System.IO;
using Weldalio.Util;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// Static, so one defaults object exists per process. GetPropertyApplyNewLineValue,
    /// SetNewLineProperty and SaveNewLinePropertyFile reach it through the
    /// NewDrawlineDefaultProperty getter rather than the backing field, so the lazy load has run
    /// before their first read or write.
    /// </summary>
    public static class NewLinePropertyManger
    {
        #region Fields
        /// <summary>
        /// Guards first-time creation in the getter. It is private and readonly, so no outside code
        /// can lock on it or replace it.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// Backing field for the shared defaults. Null means not yet loaded, which is the state the
        /// getter tests for. It is assigned in the getter's no-file branch and in both assignments
        /// inside LoadPropertyConfigFromFile.
        /// </summary>
        private static NewDrawlineDefaultProperty _newDrawlineDefaultProperty;

        #endregion

        #region Properties

        /// <summary>
        /// Lazily created shared instance. On first access it loads from the settings file if one
        /// exists, and otherwise starts from a new object that InitListConfigs prepares. Later
        /// accesses return the same object until LoadPropertyConfigFromFile replaces it. Callers
        /// such as SetNewLineProperty change the returned object in place instead of building a new
        /// one.
        /// </summary>
        public static NewDrawlineDefaultProperty NewDrawlineDefaultProperty
        {
            get
            {
                // Fast path: once the field is set, reads return without taking the lock.
                if (_newDrawlineDefaultProperty == null)
                {
                    // Serializes first-time creation, so the file is read, or the defaults are
                    // built, by one thread.
                    lock (locker)
                    {
                        // Checked again under the lock because another thread may have finished
                        // the load while this one waited. Without this check, two threads arriving
                        // together would each load, and the second would replace the object the
                        // first had already handed out.
                        if (_newDrawlineDefaultProperty == null)
                        {
                            // Existence of the file decides the source. A present file goes
                            // through the JSON reader. A missing one means the defaults are built
                            // in code, and nothing is written to disk here.
                            if (File.Exists(DrawlineConfigSetting.DrawlineDefaultPropertyFilePath))
                            {
                                // Assigns the field itself while this lock is held, so through the
                                // getter the disk read happens once per process unless the field
                                // is cleared again.
                                LoadPropertyConfigFromFile();
                            }
                            else
                            {
                                // No settings file, so the defaults start from the type's own
                                // construction.
                                _newDrawlineDefaultProperty = new NewDrawlineDefaultProperty();
                                // InitListConfigs runs only on paths where no file data was used:
                                // here, and after a failed read in LoadPropertyConfigFromFile. A
                                // freshly built object therefore gets the same setup whichever way
                                // it was reached.
                                _newDrawlineDefaultProperty.InitListConfigs();
                            }
                        }
                    }
                }

                // Read outside the lock. After the first load, this is the object every later call
                // returns, unless LoadPropertyConfigFromFile has since replaced it.
                return _newDrawlineDefaultProperty;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the defaults from the settings file and replaces the shared instance. This
        /// is public and takes no lock, so it can be called again later to reload from disk. Once
        /// it has run, every reader gets the new object, and anything already holding the old
        /// instance keeps the old values.
        /// </summary>
        public static void LoadPropertyConfigFromFile()
        {
            _newDrawlineDefaultProperty = null;

            var readResult = false;
            // The file is read as the JSON text SaveNewLinePropertyFile writes; a failed read gives
            // a fresh instance.
            _newDrawlineDefaultProperty = JsonHelper.ReadJsonFileData<NewDrawlineDefaultProperty>(DrawlineConfigSetting.DrawlineDefaultPropertyFilePath, out readResult, createInstanceOnFail: true);
            // readResult reports whether the file was read into the type. InitListConfigs runs
            // only on failure, so data loaded from the file is kept exactly as read. For example,
            // if the reader cannot produce the type from the file, readResult is false and the
            // fresh instance is initialized just as in the getter's no-file case.
            if (!readResult)
            {
                _newDrawlineDefaultProperty.InitListConfigs();
            }
        }

        public static void SaveNewLinePropertyFile()
        {
            // Goes through the getter rather than the field, so calling it before anything has
            // been read still triggers the lazy load and then writes that object. With no file on
            // disk, this writes the code-built defaults to the same path the getter checks. If
            // that write succeeds, the next start takes the file branch.
            JsonHelper.SaveJsonFile(NewDrawlineDefaultProperty, DrawlineConfigSetting.DrawlineDefaultPropertyFilePath);
        }


        /// <summary>
        /// Reports whether the stored defaults for the tool with this command ID are flagged to
        /// apply to new drawings, by returning the PropertyApplyNewLine flag of that tool's group.
        /// It covers the same IDs as SetNewLineProperty, so a flag written there for an ID is read
        /// back here for that ID.
        /// </summary>
        public static bool GetPropertyApplyNewLineValue(int id)
        {
            // Each case maps one MessageCommandID constant to one group of the defaults object.
            // This mapping has to match the switch in SetNewLineProperty; otherwise a tool's flag
            // would be written to one group and read from another.
            switch (id)
            {
                // Only the flag is returned. The style fields stored on the group are not read
                // here.
                case DrawlineServiceCommandCommon.MessageCommandID.箭头线:
                    return NewDrawlineDefaultProperty.ArrowLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.轨道线:
                    return NewDrawlineDefaultProperty.ChannelLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.斐波那契时间周期线:
                    return NewDrawlineDefaultProperty.FibPeriodLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.黄金分割线:
                    return NewDrawlineDefaultProperty.HalfLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.水平线:
                    return NewDrawlineDefaultProperty.HorizonLine.PropertyApplyNewLine;
                // The three 移动均线 IDs map to separate groups, Lang3Line, Lang5Line and Lang8Line,
                // so each keeps its own flag.
                case DrawlineServiceCommandCommon.MessageCommandID.移动均线3:
                    return NewDrawlineDefaultProperty.Lang3Line.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.移动均线5:
                    return NewDrawlineDefaultProperty.Lang5Line.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.移动均线8:
                    return NewDrawlineDefaultProperty.Lang8Line.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.线段:
                    return NewDrawlineDefaultProperty.Line.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.平行线:
                    return NewDrawlineDefaultProperty.ParallelLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.周期线:
                    return NewDrawlineDefaultProperty.PeriodLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.射线:
                    return NewDrawlineDefaultProperty.StraightLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.垂直线:
                    return NewDrawlineDefaultProperty.VerticalLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.折线:
                    return NewDrawlineDefaultProperty.PathLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.围栏:
                    return NewDrawlineDefaultProperty.FenceLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.涂鸦笔:
                    return NewDrawlineDefaultProperty.Graffiti.PropertyApplyNewLine;
                // 线性回归线 sits here between 涂鸦笔 and 振幅尺, while in SetNewLineProperty it appears near
                // the end. Order inside a switch does not matter; what matters is that both
                // switches map it to RegressionLine.
                case DrawlineServiceCommandCommon.MessageCommandID.线性回归线:
                    return NewDrawlineDefaultProperty.RegressionLine.PropertyApplyNewLine;
                // The ruler and shape IDs from here to 旗形 each read their own group, for example
                // 盒形 maps to NewBoxLine and 矩形 maps to RectangleLine.
                case DrawlineServiceCommandCommon.MessageCommandID.振幅尺:
                    return NewDrawlineDefaultProperty.AmplitudeRuler.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.椭圆:
                    return NewDrawlineDefaultProperty.Ellipse.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.矩形:
                    return NewDrawlineDefaultProperty.RectangleLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.时间尺:
                    return NewDrawlineDefaultProperty.TimeRuler.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.盒形:
                    return NewDrawlineDefaultProperty.NewBoxLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.正圆:
                    return NewDrawlineDefaultProperty.TrueCircle.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.三角形:
                    return NewDrawlineDefaultProperty.TriangleLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.旗形:
                    return NewDrawlineDefaultProperty.FlagChannel.PropertyApplyNewLine;
                // 文本 and 引出 map to Text and Callout. Their flag is read the same way, even though
                // their stored fields are text, background and border values rather than line
                // values.
                case DrawlineServiceCommandCommon.MessageCommandID.文本:
                    return NewDrawlineDefaultProperty.Text.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.引出:
                    return NewDrawlineDefaultProperty.Callout.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.上箭头:
                    return NewDrawlineDefaultProperty.ArrowMarkUp.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.路标:
                    return NewDrawlineDefaultProperty.ArrowMarker.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.下箭头:
                    return NewDrawlineDefaultProperty.ArrowMarkDown.PropertyApplyNewLine;
                // From 波浪尺 to the end of this switch, plus 线性回归线 earlier, are the tools whose
                // SetNewLineProperty case also calls UpdateLineConfigs. Here only their flag is
                // read.
                case DrawlineServiceCommandCommon.MessageCommandID.波浪尺:
                    return NewDrawlineDefaultProperty.WaveRuler.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.江恩角度线:
                    return NewDrawlineDefaultProperty.JiangEnAngleLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.黄金分割尺:
                    return NewDrawlineDefaultProperty.GoldenSectionLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.速度阻力线:
                    return NewDrawlineDefaultProperty.SpeedResistance.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.安德鲁音叉线:
                    return NewDrawlineDefaultProperty.AndrewPichforkLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.阻力弧线:
                    return NewDrawlineDefaultProperty.ResistanceArchLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.目标测量线:
                    return NewDrawlineDefaultProperty.TargetMeasureLine.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.百分比线:
                    return NewDrawlineDefaultProperty.PercentageLine.PropertyApplyNewLine;
                // BullProfitLoss and BearProfitLoss keep separate flags, so one can be on while
                // the other is off.
                case DrawlineServiceCommandCommon.MessageCommandID.多头止盈止损:
                    return NewDrawlineDefaultProperty.BullProfitLoss.PropertyApplyNewLine;
                case DrawlineServiceCommandCommon.MessageCommandID.空头止盈止损:
                    return NewDrawlineDefaultProperty.BearProfitLoss.PropertyApplyNewLine;
                // Any ID without a case reports true. SetNewLineProperty's default branch stores
                // nothing, so no call can turn such an ID to false. Example: an ID absent from
                // both switches returns true here on every call.
                default:
                    return true;
            }

        }

        /// <summary>
        /// Records, for the tool matching graphic.ID, whether its style should be applied to new
        /// drawings. When newLineApply is true, it also captures the graphic's current style as
        /// that tool's defaults. The flag is written on every call, but the style fields are copied
        /// only when it is turned on, so switching it off keeps the last captured style. Nothing is
        /// saved here; SaveNewLinePropertyFile persists. graphic must not be null, because
        /// graphic.ID is read first.
        /// </summary>
        public static void SetNewLineProperty(Graphics.GraphicsBase graphic, bool newLineApply)
        {
            // Dispatches on the graphic's own ID. An ID with no case falls through to default, and
            // nothing changes.
            switch (graphic.ID)
            {
                // 箭头线 stores the line style plus the extend and arrow flags for both ends.
                // Example: a graphic with IsExtendEnd and IsArrowEnd true, passed with
                // newLineApply true, stores both as true alongside its brush key, opacity,
                // thickness and dash type. The same graphic passed with false changes only
                // PropertyApplyNewLine.
                case DrawlineServiceCommandCommon.MessageCommandID.箭头线:
                    // The flag is written before any copy, so even a call that captures no style
                    // still records the choice. Every case below follows this order.
                    NewDrawlineDefaultProperty.ArrowLine.PropertyApplyNewLine = newLineApply;

                    // Style fields are copied only inside this branch. With newLineApply false,
                    // the group keeps whatever values it held before, which may come from an
                    // earlier call or from the loaded file.
                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.ArrowLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.ArrowLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.ArrowLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.ArrowLine.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.ArrowLine.IsExtendStart = graphic.IsExtendStart;
                        NewDrawlineDefaultProperty.ArrowLine.IsExtendEnd = graphic.IsExtendEnd;
                        NewDrawlineDefaultProperty.ArrowLine.IsArrowStart = graphic.IsArrowStart;
                        NewDrawlineDefaultProperty.ArrowLine.IsArrowEnd = graphic.IsArrowEnd;
                    }
                    break;
                // 轨道线 captures only the four basic line fields: brush key, opacity, thickness and
                // dash type.
                case DrawlineServiceCommandCommon.MessageCommandID.轨道线:
                    NewDrawlineDefaultProperty.ChannelLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.ChannelLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.ChannelLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.ChannelLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.ChannelLine.DashLineType = graphic.DashLineType;
                    }
                    break;
                // 斐波那契时间周期线 captures the basic line fields plus the text-mark flag.
                case DrawlineServiceCommandCommon.MessageCommandID.斐波那契时间周期线:
                    NewDrawlineDefaultProperty.FibPeriodLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.FibPeriodLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.FibPeriodLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.FibPeriodLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.FibPeriodLine.DashLineType = graphic.DashLineType;
                        // IsShowTextMark on the graphic is nullable. Null is stored as false, and
                        // otherwise its value is kept, so null gives false, true gives true and
                        // false gives false. Every later case that stores IsShowTextMark uses this
                        // same conversion.
                        NewDrawlineDefaultProperty.FibPeriodLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                    }
                    break;
                // 黄金分割线 copies the same set as 箭头线, including both extend flags and both arrow
                // flags, into HalfLine.
                case DrawlineServiceCommandCommon.MessageCommandID.黄金分割线:
                    NewDrawlineDefaultProperty.HalfLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.HalfLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.HalfLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.HalfLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.HalfLine.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.HalfLine.IsExtendStart = graphic.IsExtendStart;
                        NewDrawlineDefaultProperty.HalfLine.IsExtendEnd = graphic.IsExtendEnd;
                        NewDrawlineDefaultProperty.HalfLine.IsArrowStart = graphic.IsArrowStart;
                        NewDrawlineDefaultProperty.HalfLine.IsArrowEnd = graphic.IsArrowEnd;
                    }
                    break;
                // 水平线 captures the basic line fields plus left and right extension. These are the
                // horizontal counterparts of the up and down flags used by 垂直线.
                case DrawlineServiceCommandCommon.MessageCommandID.水平线:
                    NewDrawlineDefaultProperty.HorizonLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.HorizonLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.HorizonLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.HorizonLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.HorizonLine.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.HorizonLine.IsExtendLeftLine = graphic.IsExtendLeftLine;
                        NewDrawlineDefaultProperty.HorizonLine.IsExtendRightLine = graphic.IsExtendRightLine;
                    }
                    break;
                // 移动均线3, 移动均线5 and 移动均线8 each copy the same fields into their own group. Capturing
                // one leaves the other two unchanged.
                case DrawlineServiceCommandCommon.MessageCommandID.移动均线3:
                    NewDrawlineDefaultProperty.Lang3Line.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.Lang3Line.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.Lang3Line.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.Lang3Line.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.Lang3Line.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.Lang3Line.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                    }
                    break;
                case DrawlineServiceCommandCommon.MessageCommandID.移动均线5:
                    NewDrawlineDefaultProperty.Lang5Line.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.Lang5Line.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.Lang5Line.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.Lang5Line.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.Lang5Line.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.Lang5Line.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                    }
                    break;
                case DrawlineServiceCommandCommon.MessageCommandID.移动均线8:
                    NewDrawlineDefaultProperty.Lang8Line.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.Lang8Line.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.Lang8Line.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.Lang8Line.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.Lang8Line.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.Lang8Line.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                    }
                    break;
                // 线段 captures the same set as 箭头线, into the Line group.
                case DrawlineServiceCommandCommon.MessageCommandID.线段:
                    NewDrawlineDefaultProperty.Line.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.Line.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.Line.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.Line.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.Line.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.Line.IsExtendStart = graphic.IsExtendStart;
                        NewDrawlineDefaultProperty.Line.IsExtendEnd = graphic.IsExtendEnd;
                        NewDrawlineDefaultProperty.Line.IsArrowStart = graphic.IsArrowStart;
                        NewDrawlineDefaultProperty.Line.IsArrowEnd = graphic.IsArrowEnd;
                    }
                    break;
                // 平行线 captures the basic line fields only.
                case DrawlineServiceCommandCommon.MessageCommandID.平行线:
                    NewDrawlineDefaultProperty.ParallelLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.ParallelLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.ParallelLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.ParallelLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.ParallelLine.DashLineType = graphic.DashLineType;
                    }
                    break;
                // 周期线 captures the basic line fields and the text-mark flag, like 斐波那契时间周期线.
                case DrawlineServiceCommandCommon.MessageCommandID.周期线:
                    NewDrawlineDefaultProperty.PeriodLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.PeriodLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.PeriodLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.PeriodLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.PeriodLine.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.PeriodLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                    }
                    break;
                // 射线 writes to the StraightLine group and copies the same extend and arrow fields
                // as 线段.
                case DrawlineServiceCommandCommon.MessageCommandID.射线:
                    NewDrawlineDefaultProperty.StraightLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.StraightLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.StraightLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.StraightLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.StraightLine.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.StraightLine.IsExtendStart = graphic.IsExtendStart;
                        NewDrawlineDefaultProperty.StraightLine.IsExtendEnd = graphic.IsExtendEnd;
                        NewDrawlineDefaultProperty.StraightLine.IsArrowStart = graphic.IsArrowStart;
                        NewDrawlineDefaultProperty.StraightLine.IsArrowEnd = graphic.IsArrowEnd;
                    }
                    break;
                // 垂直线 stores vertical extension, up and down, instead of the left and right flags.
                case DrawlineServiceCommandCommon.MessageCommandID.垂直线:
                    NewDrawlineDefaultProperty.VerticalLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.VerticalLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.VerticalLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.VerticalLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.VerticalLine.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.VerticalLine.IsExtendUpLine = graphic.IsExtendUpLine;
                        NewDrawlineDefaultProperty.VerticalLine.IsExtendDownLine = graphic.IsExtendDownLine;
                    }
                    break;
                // 折线 captures the basic line fields plus the text-mark flag.
                case DrawlineServiceCommandCommon.MessageCommandID.折线:
                    NewDrawlineDefaultProperty.PathLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.PathLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.PathLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.PathLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.PathLine.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.PathLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                    }
                    break;
                // 围栏 and the following 涂鸦笔 case take just the basic line fields.
                case DrawlineServiceCommandCommon.MessageCommandID.围栏:
                    NewDrawlineDefaultProperty.FenceLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.FenceLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.FenceLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.FenceLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.FenceLine.DashLineType = graphic.DashLineType;
                    }
                    break;
                case DrawlineServiceCommandCommon.MessageCommandID.涂鸦笔:
                    NewDrawlineDefaultProperty.Graffiti.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.Graffiti.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.Graffiti.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.Graffiti.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.Graffiti.DashLineType = graphic.DashLineType;
                    }
                    break;
                // 振幅尺 adds the background fill (brush key, opacity and visibility) to the line
                // fields, and extends left and right. 时间尺 below stores the same fill but extends
                // up and down.
                case DrawlineServiceCommandCommon.MessageCommandID.振幅尺:
                    NewDrawlineDefaultProperty.AmplitudeRuler.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.AmplitudeRuler.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.AmplitudeRuler.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.AmplitudeRuler.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.AmplitudeRuler.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.AmplitudeRuler.BackgroundBrushKey = graphic.BackgroundBrushKey;
                        NewDrawlineDefaultProperty.AmplitudeRuler.BackgroundOpacity = graphic.BackgroundOpacity;
                        NewDrawlineDefaultProperty.AmplitudeRuler.BackgroundVisible = graphic.BackgroundVisible;
                        NewDrawlineDefaultProperty.AmplitudeRuler.IsExtendLeftLine = graphic.IsExtendLeftLine;
                        NewDrawlineDefaultProperty.AmplitudeRuler.IsExtendRightLine = graphic.IsExtendRightLine;
                    }
                    break;
                // 时间尺 pairs the background fields with vertical extension flags.
                case DrawlineServiceCommandCommon.MessageCommandID.时间尺:
                    NewDrawlineDefaultProperty.TimeRuler.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.TimeRuler.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.TimeRuler.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.TimeRuler.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.TimeRuler.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.TimeRuler.BackgroundBrushKey = graphic.BackgroundBrushKey;
                        NewDrawlineDefaultProperty.TimeRuler.BackgroundOpacity = graphic.BackgroundOpacity;
                        NewDrawlineDefaultProperty.TimeRuler.BackgroundVisible = graphic.BackgroundVisible;
                        NewDrawlineDefaultProperty.TimeRuler.IsExtendUpLine = graphic.IsExtendUpLine;
                        NewDrawlineDefaultProperty.TimeRuler.IsExtendDownLine = graphic.IsExtendDownLine;
                    }
                    break;
                // 椭圆, 矩形, 盒形 and 正圆 are handled alike: the basic line fields act as the outline,
                // and the three background fields act as the fill.
                case DrawlineServiceCommandCommon.MessageCommandID.椭圆:
                    NewDrawlineDefaultProperty.Ellipse.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.Ellipse.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.Ellipse.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.Ellipse.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.Ellipse.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.Ellipse.BackgroundBrushKey = graphic.BackgroundBrushKey;
                        NewDrawlineDefaultProperty.Ellipse.BackgroundOpacity = graphic.BackgroundOpacity;
                        NewDrawlineDefaultProperty.Ellipse.BackgroundVisible = graphic.BackgroundVisible;
                    }
                    break;
                case DrawlineServiceCommandCommon.MessageCommandID.矩形:
                    NewDrawlineDefaultProperty.RectangleLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.RectangleLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.RectangleLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.RectangleLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.RectangleLine.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.RectangleLine.BackgroundBrushKey = graphic.BackgroundBrushKey;
                        NewDrawlineDefaultProperty.RectangleLine.BackgroundOpacity = graphic.BackgroundOpacity;
                        NewDrawlineDefaultProperty.RectangleLine.BackgroundVisible = graphic.BackgroundVisible;
                    }
                    break;
                case DrawlineServiceCommandCommon.MessageCommandID.盒形:
                    NewDrawlineDefaultProperty.NewBoxLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.NewBoxLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.NewBoxLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.NewBoxLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.NewBoxLine.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.NewBoxLine.BackgroundBrushKey = graphic.BackgroundBrushKey;
                        NewDrawlineDefaultProperty.NewBoxLine.BackgroundOpacity = graphic.BackgroundOpacity;
                        NewDrawlineDefaultProperty.NewBoxLine.BackgroundVisible = graphic.BackgroundVisible;
                    }
                    break;
                case DrawlineServiceCommandCommon.MessageCommandID.正圆:
                    NewDrawlineDefaultProperty.TrueCircle.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.TrueCircle.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.TrueCircle.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.TrueCircle.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.TrueCircle.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.TrueCircle.BackgroundBrushKey = graphic.BackgroundBrushKey;
                        NewDrawlineDefaultProperty.TrueCircle.BackgroundOpacity = graphic.BackgroundOpacity;
                        NewDrawlineDefaultProperty.TrueCircle.BackgroundVisible = graphic.BackgroundVisible;
                    }
                    break;
                // 三角形 and 旗形 store outline and fill like the shapes above, and also the text-mark
                // flag.
                case DrawlineServiceCommandCommon.MessageCommandID.三角形:
                    NewDrawlineDefaultProperty.TriangleLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.TriangleLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.TriangleLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.TriangleLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.TriangleLine.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.TriangleLine.BackgroundBrushKey = graphic.BackgroundBrushKey;
                        NewDrawlineDefaultProperty.TriangleLine.BackgroundOpacity = graphic.BackgroundOpacity;
                        NewDrawlineDefaultProperty.TriangleLine.BackgroundVisible = graphic.BackgroundVisible;
                        NewDrawlineDefaultProperty.TriangleLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                    }
                    break;
                case DrawlineServiceCommandCommon.MessageCommandID.旗形:
                    NewDrawlineDefaultProperty.FlagChannel.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.FlagChannel.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.FlagChannel.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.FlagChannel.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.FlagChannel.DashLineType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.FlagChannel.BackgroundBrushKey = graphic.BackgroundBrushKey;
                        NewDrawlineDefaultProperty.FlagChannel.BackgroundOpacity = graphic.BackgroundOpacity;
                        NewDrawlineDefaultProperty.FlagChannel.BackgroundVisible = graphic.BackgroundVisible;
                        NewDrawlineDefaultProperty.FlagChannel.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                    }
                    break;
                // 文本 is text-based. It captures font brush key, family name, size, bold and
                // underline, plus the background fill.
                case DrawlineServiceCommandCommon.MessageCommandID.文本:
                    NewDrawlineDefaultProperty.Text.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.Text.TextFontBrushKey = graphic.TextFontBrushKey;
                        NewDrawlineDefaultProperty.Text.TextFontFamilyName = graphic.TextFontFamilyName;
                        NewDrawlineDefaultProperty.Text.TextFontSize = graphic.TextFontSize;
                        NewDrawlineDefaultProperty.Text.TextBold = graphic.TextBold;
                        NewDrawlineDefaultProperty.Text.TextUnderline = graphic.TextUnderline;
                        NewDrawlineDefaultProperty.Text.BackgroundBrushKey = graphic.BackgroundBrushKey;
                        NewDrawlineDefaultProperty.Text.BackgroundOpacity = graphic.BackgroundOpacity;
                        NewDrawlineDefaultProperty.Text.BackgroundVisible = graphic.BackgroundVisible;

                        // The graphic's line fields are reused as the border. LineBrushKey,
                        // LineOpacity, LineThickness and DashLineType become BorderBrushKey,
                        // BorderOpacity, BorderThickness and BorderDashType, while BorderVisible
                        // comes from the graphic's own BorderVisible.
                        NewDrawlineDefaultProperty.Text.BorderBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.Text.BorderOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.Text.BorderThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.Text.BorderDashType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.Text.BorderVisible = graphic.BorderVisible;
                    }

                    break;
                // 引出 captures the same text, background and border mapping as 文本, into the Callout
                // group.
                case DrawlineServiceCommandCommon.MessageCommandID.引出:
                    NewDrawlineDefaultProperty.Callout.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.Callout.TextFontBrushKey = graphic.TextFontBrushKey;
                        NewDrawlineDefaultProperty.Callout.TextFontFamilyName = graphic.TextFontFamilyName;
                        NewDrawlineDefaultProperty.Callout.TextFontSize = graphic.TextFontSize;
                        NewDrawlineDefaultProperty.Callout.TextBold = graphic.TextBold;
                        NewDrawlineDefaultProperty.Callout.TextUnderline = graphic.TextUnderline;
                        NewDrawlineDefaultProperty.Callout.BackgroundBrushKey = graphic.BackgroundBrushKey;
                        NewDrawlineDefaultProperty.Callout.BackgroundOpacity = graphic.BackgroundOpacity;
                        NewDrawlineDefaultProperty.Callout.BackgroundVisible = graphic.BackgroundVisible;

                        NewDrawlineDefaultProperty.Callout.BorderBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.Callout.BorderOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.Callout.BorderThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.Callout.BorderDashType = graphic.DashLineType;
                        NewDrawlineDefaultProperty.Callout.BorderVisible = graphic.BorderVisible;
                    }
                    break;
                // 上箭头, 路标 and 下箭头 store the font fields plus background brush key and opacity. No
                // line field and no background-visibility field is copied for these marks.
                case DrawlineServiceCommandCommon.MessageCommandID.上箭头:
                    NewDrawlineDefaultProperty.ArrowMarkUp.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.ArrowMarkUp.TextFontBrushKey = graphic.TextFontBrushKey;
                        NewDrawlineDefaultProperty.ArrowMarkUp.TextFontFamilyName = graphic.TextFontFamilyName;
                        NewDrawlineDefaultProperty.ArrowMarkUp.TextFontSize = graphic.TextFontSize;
                        NewDrawlineDefaultProperty.ArrowMarkUp.TextBold = graphic.TextBold;
                        NewDrawlineDefaultProperty.ArrowMarkUp.TextUnderline = graphic.TextUnderline;
                        NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundBrushKey = graphic.BackgroundBrushKey;
                        NewDrawlineDefaultProperty.ArrowMarkUp.BackgroundOpacity = graphic.BackgroundOpacity;
                    }
                    break;
                case DrawlineServiceCommandCommon.MessageCommandID.路标:
                    NewDrawlineDefaultProperty.ArrowMarker.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.ArrowMarker.TextFontBrushKey = graphic.TextFontBrushKey;
                        NewDrawlineDefaultProperty.ArrowMarker.TextFontFamilyName = graphic.TextFontFamilyName;
                        NewDrawlineDefaultProperty.ArrowMarker.TextFontSize = graphic.TextFontSize;
                        NewDrawlineDefaultProperty.ArrowMarker.TextBold = graphic.TextBold;
                        NewDrawlineDefaultProperty.ArrowMarker.TextUnderline = graphic.TextUnderline;
                        NewDrawlineDefaultProperty.ArrowMarker.BackgroundBrushKey = graphic.BackgroundBrushKey;
                        NewDrawlineDefaultProperty.ArrowMarker.BackgroundOpacity = graphic.BackgroundOpacity;
                    }
                    break;
                case DrawlineServiceCommandCommon.MessageCommandID.下箭头:
                    NewDrawlineDefaultProperty.ArrowMarkDown.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.ArrowMarkDown.TextFontBrushKey = graphic.TextFontBrushKey;
                        NewDrawlineDefaultProperty.ArrowMarkDown.TextFontFamilyName = graphic.TextFontFamilyName;
                        NewDrawlineDefaultProperty.ArrowMarkDown.TextFontSize = graphic.TextFontSize;
                        NewDrawlineDefaultProperty.ArrowMarkDown.TextBold = graphic.TextBold;
                        NewDrawlineDefaultProperty.ArrowMarkDown.TextUnderline = graphic.TextUnderline;
                        NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundBrushKey = graphic.BackgroundBrushKey;
                        NewDrawlineDefaultProperty.ArrowMarkDown.BackgroundOpacity = graphic.BackgroundOpacity;
                    }
                    break;
                // 波浪尺 starts the cases that also pass the whole graphic to the group's
                // UpdateLineConfigs, in addition to copying individual fields.
                case DrawlineServiceCommandCommon.MessageCommandID.波浪尺:
                    NewDrawlineDefaultProperty.WaveRuler.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.WaveRuler.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.WaveRuler.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.WaveRuler.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.WaveRuler.DashLineType = graphic.DashLineType;

                        // UpdateLineConfigs receives the graphic itself rather than single values.
                        // What it reads from the graphic is defined on the group type, so any
                        // change to that method changes what these cases capture.
                        NewDrawlineDefaultProperty.WaveRuler.UpdateLineConfigs(graphic);
                        NewDrawlineDefaultProperty.WaveRuler.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                        NewDrawlineDefaultProperty.WaveRuler.IsExtendLeftLine = graphic.IsExtendLeftLine;
                        NewDrawlineDefaultProperty.WaveRuler.IsExtendRightLine = graphic.IsExtendRightLine;
                    }
                    break;
                // 江恩角度线 stores the four line fields, calls UpdateLineConfigs and sets the
                // text-mark flag. It stores no extension flags.
                case DrawlineServiceCommandCommon.MessageCommandID.江恩角度线:
                    NewDrawlineDefaultProperty.JiangEnAngleLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.JiangEnAngleLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.JiangEnAngleLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.JiangEnAngleLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.JiangEnAngleLine.DashLineType = graphic.DashLineType;


                        NewDrawlineDefaultProperty.JiangEnAngleLine.UpdateLineConfigs(graphic);
                        NewDrawlineDefaultProperty.JiangEnAngleLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                    }
                    break;
                // 黄金分割尺 copies brush key, opacity and thickness, then calls UpdateLineConfigs and
                // stores the text mark and left and right extension. DashLineType is not among the
                // fields copied here.
                case DrawlineServiceCommandCommon.MessageCommandID.黄金分割尺:
                    NewDrawlineDefaultProperty.GoldenSectionLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.GoldenSectionLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.GoldenSectionLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.GoldenSectionLine.LineThickness = graphic.LineThickness;

                        NewDrawlineDefaultProperty.GoldenSectionLine.UpdateLineConfigs(graphic);
                        NewDrawlineDefaultProperty.GoldenSectionLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                        NewDrawlineDefaultProperty.GoldenSectionLine.IsExtendLeftLine = graphic.IsExtendLeftLine;
                        NewDrawlineDefaultProperty.GoldenSectionLine.IsExtendRightLine = graphic.IsExtendRightLine;
                    }
                    break;
                // 速度阻力线 stores brush key, opacity and thickness, calls UpdateLineConfigs and sets
                // the text-mark flag.
                case DrawlineServiceCommandCommon.MessageCommandID.速度阻力线:
                    NewDrawlineDefaultProperty.SpeedResistance.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.SpeedResistance.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.SpeedResistance.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.SpeedResistance.LineThickness = graphic.LineThickness;

                        NewDrawlineDefaultProperty.SpeedResistance.UpdateLineConfigs(graphic);
                        NewDrawlineDefaultProperty.SpeedResistance.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                    }
                    break;
                // 安德鲁音叉线 stores a single IsExtendLine flag instead of separate left/right or
                // start/end flags, and stores no text-mark flag.
                case DrawlineServiceCommandCommon.MessageCommandID.安德鲁音叉线:
                    NewDrawlineDefaultProperty.AndrewPichforkLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.AndrewPichforkLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.AndrewPichforkLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.AndrewPichforkLine.LineThickness = graphic.LineThickness;

                        NewDrawlineDefaultProperty.AndrewPichforkLine.UpdateLineConfigs(graphic);
                        NewDrawlineDefaultProperty.AndrewPichforkLine.IsExtendLine = graphic.IsExtendLine;
                    }
                    break;
                // 阻力弧线 stores all four basic line fields, calls UpdateLineConfigs and sets the
                // text-mark flag.
                case DrawlineServiceCommandCommon.MessageCommandID.阻力弧线:
                    NewDrawlineDefaultProperty.ResistanceArchLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.ResistanceArchLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.ResistanceArchLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.ResistanceArchLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.ResistanceArchLine.DashLineType = graphic.DashLineType;

                        NewDrawlineDefaultProperty.ResistanceArchLine.UpdateLineConfigs(graphic);
                        NewDrawlineDefaultProperty.ResistanceArchLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                    }
                    break;
                // 目标测量线 stores brush key, opacity and thickness, calls UpdateLineConfigs, and sets
                // the text mark and left and right extension.
                case DrawlineServiceCommandCommon.MessageCommandID.目标测量线:
                    NewDrawlineDefaultProperty.TargetMeasureLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.TargetMeasureLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.TargetMeasureLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.TargetMeasureLine.LineThickness = graphic.LineThickness;

                        NewDrawlineDefaultProperty.TargetMeasureLine.UpdateLineConfigs(graphic);
                        NewDrawlineDefaultProperty.TargetMeasureLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                        NewDrawlineDefaultProperty.TargetMeasureLine.IsExtendLeftLine = graphic.IsExtendLeftLine;
                        NewDrawlineDefaultProperty.TargetMeasureLine.IsExtendRightLine = graphic.IsExtendRightLine;
                    }
                    break;
                // 线性回归线 stores no text-mark flag. It stores only brush key, opacity, thickness and
                // left and right extension, and calls UpdateLineConfigs.
                case DrawlineServiceCommandCommon.MessageCommandID.线性回归线:
                    NewDrawlineDefaultProperty.RegressionLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.RegressionLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.RegressionLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.RegressionLine.LineThickness = graphic.LineThickness;

                        NewDrawlineDefaultProperty.RegressionLine.UpdateLineConfigs(graphic);
                        NewDrawlineDefaultProperty.RegressionLine.IsExtendLeftLine = graphic.IsExtendLeftLine;
                        NewDrawlineDefaultProperty.RegressionLine.IsExtendRightLine = graphic.IsExtendRightLine;
                    }
                    break;
                // 百分比线 stores brush key, opacity, thickness and the text-mark flag, then calls
                // UpdateLineConfigs and stores left and right extension.
                case DrawlineServiceCommandCommon.MessageCommandID.百分比线:
                    NewDrawlineDefaultProperty.PercentageLine.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.PercentageLine.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.PercentageLine.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.PercentageLine.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.PercentageLine.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;

                        NewDrawlineDefaultProperty.PercentageLine.UpdateLineConfigs(graphic);
                        NewDrawlineDefaultProperty.PercentageLine.IsExtendLeftLine = graphic.IsExtendLeftLine;
                        NewDrawlineDefaultProperty.PercentageLine.IsExtendRightLine = graphic.IsExtendRightLine;
                    }
                    break;
                // 多头止盈止损 and 空头止盈止损 capture identical fields into separate groups, BullProfitLoss
                // and BearProfitLoss, so each side keeps its own defaults.
                case DrawlineServiceCommandCommon.MessageCommandID.多头止盈止损:
                    NewDrawlineDefaultProperty.BullProfitLoss.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.BullProfitLoss.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.BullProfitLoss.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.BullProfitLoss.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.BullProfitLoss.DashLineType = graphic.DashLineType;

                        NewDrawlineDefaultProperty.BullProfitLoss.UpdateLineConfigs(graphic);
                        NewDrawlineDefaultProperty.BullProfitLoss.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                        NewDrawlineDefaultProperty.BullProfitLoss.IsExtendLeftLine = graphic.IsExtendLeftLine;
                        NewDrawlineDefaultProperty.BullProfitLoss.IsExtendRightLine = graphic.IsExtendRightLine;
                    }
                    break;
                case DrawlineServiceCommandCommon.MessageCommandID.空头止盈止损:
                    NewDrawlineDefaultProperty.BearProfitLoss.PropertyApplyNewLine = newLineApply;

                    if (newLineApply)
                    {
                        NewDrawlineDefaultProperty.BearProfitLoss.LineBrushKey = graphic.LineBrushKey;
                        NewDrawlineDefaultProperty.BearProfitLoss.LineOpacity = graphic.LineOpacity;
                        NewDrawlineDefaultProperty.BearProfitLoss.LineThickness = graphic.LineThickness;
                        NewDrawlineDefaultProperty.BearProfitLoss.DashLineType = graphic.DashLineType;

                        NewDrawlineDefaultProperty.BearProfitLoss.UpdateLineConfigs(graphic);
                        NewDrawlineDefaultProperty.BearProfitLoss.IsShowTextMark = graphic.IsShowTextMark == null ? false : (bool)graphic.IsShowTextMark;
                        NewDrawlineDefaultProperty.BearProfitLoss.IsExtendLeftLine = graphic.IsExtendLeftLine;
                        NewDrawlineDefaultProperty.BearProfitLoss.IsExtendRightLine = graphic.IsExtendRightLine;
                    }
                    break;
                // IDs without a case are ignored: no flag is set and no style is captured.
                // GetPropertyApplyNewLineValue keeps returning true for them.
                default:
                    break;
            }
        }

        #endregion
    }
}
