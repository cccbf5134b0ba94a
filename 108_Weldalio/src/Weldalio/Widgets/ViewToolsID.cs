/*
 * Internal numbering of view-tool buttons, all implicit in declaration order starting from nothing
 * = 0.
 */
namespace Weldalio.Widgets
{
    #region 视图工具功能按钮定义
    internal enum ViewToolsID
    {
        /// <summary>
        /// Value 0, so it is also the default of an unassigned ViewToolsID.
        /// </summary>
        nothing = 0,
        vcut_frm,
        hcut_frm,
        share_time,
        delobj,
        share_code,
        index_code,
        rela_code,
        industry_code,
        link_index_code,
        warrant_code,
        affiliated_code,
        rela_industry_concept,
        rela_ustock_astock,
        rela_so_share_code,
        /// <summary>
        /// Marks where the drawing tools begin: counting from nothing = 0 it is 15, so Single_Line
        /// is 16.
        /// </summary>
        MIN_TOOLS_ID,
        Single_Line,
        Arc_Line,
        Round_Line,
        Volution_Line,
        Rect_Line,
        Arrow_up,
        Text,
        Gold_LineH,//黄金线
        Gold_LineV,
        Same_LineH,//等距线
        Same_LineV,
        FIB_Line,//番波纳奇回旋线
        Lucas_Line,
        Speed_Line,//速度线
        Gan_Line,
        FIBTime_Line,
        FIBRound_Line,//番波纳奇弧线
        SameRound_Line,//等距弧线
        Regress_Band,//回归
        Regress_ExBand,
        Regress_Line,
        JiangEn_Box,
        Fork_Line,//森林线
        Adjust_Line,
        Arrow_Down,
        Area_Static,
        Del_ALL,
        Del_One,
        Hide_All,
        Show_ALL,
        Magnet,
        Para_LineEx,
        Radial_Line,
        Beel_Line,
        MultiCircle,
        Spire_Line,
        Scale_Line,
        Select_Wave,//选浪
        Hor_Line,
        Ver_Line,
        Eight_Wave_Line,
        Five_Wave_Line,
        Three_Wave_Line,
        HeadShoulders_Wave_Line,
        MW_Wave_Line,
        Sentine_Line,
        Arrow_Single_Line,
        FreePeriod_Line,
        Up_Access_Line,
        Down_Access_Line,
        Linear_Regression_Line,
        Text_Expression_line,//文本表达式工具
        Text_BiaoZhu_Line,//文本标注
        Text_Price_Line,//添加股价
        True_Circle,//正圆线
        Parabola_Line,//抛物线
        MultiArc_Line,//多极弧抛物线
        FischerRound_Line,//费雪螺旋线
        Sinusoidal_Line,//正弦曲线
        ThreePoint_Line,//3点圆线
        Standard_Var_Line,//标准差线
        Symmetrical_Line,//对称线
        SytAngle_Line,//三角号线
        TimeScale_Line,
        FIBTime2_Line,
        SpeedRes_Line,//速阻线
        GannFan_Line,//江恩扇
        Triangle_Line,
        Rhomboid_Line,
        HorGoldenSplit_A_Line,
        HorGoldenSplit_B_Line,
        Target_Measure_Line,//目标测算
        Magnitude_Foot_Line,
        Wave_Foot_Line,//波浪计算
        Cancel_Point_Line,
        Mul_Passage_Line,
        Mul_Fence_Line,
        Andrew_Pichfork_Line,//安德鲁线
        Free_Fischer_Line,
        Time_Space_Rectangle,//阴影矩形
        Linear_Regression_LineEx,//回归线
        NewBox_Line,//理想弹性箱体线
        IWC_Press_line,
        IWC_Gold_line,
        /// <summary>
        /// Sits right after IWC_Gold_line and closes the run of drawing tools that starts after
        /// MIN_TOOLS_ID.
        /// </summary>
        MAX_TOOLS_ID,
        /// <summary>
        /// Members after it continue the same count, so rela_code_ah is one more than
        /// START_EX_RALA.
        /// </summary>
        START_EX_RALA,
        rela_code_ah,
        /// <summary>
        /// Being last, its value changes whenever a member is inserted anywhere above it, as does
        /// the value of every member in between.
        /// </summary>
        Warning_Line //择时线
    }
    #endregion
}
