namespace Module.Charting
{
    //坐标
    public enum axis_position
    {
        left,
        top,
        right,
        bottom,
    }

    //新加工具类型
    public enum ToolType
    {
        None,
        Pointer, //光标
        ChengYa_Analysis,	//承压分析	
        PositionLine,	//定位线
        GoldenLine_Analysis,	//黄金分割分析
        interval_statistics,//区间统计

        Rectangle,//矩形
        Ellipse,   //椭圆
        Line,	 //直线
        SegLine,//射线
        Text,	 //文本
        HorizonLine,//水平线
        VerticalLine,//垂直线
        HalfLine,//半射线
        PeriodLine,//周期线
        FibPeriodLine,//菲波那契周期线
        Lang3Line,//朗三线
        Lang5Line,//朗五线
        Lang8Line,//朗八线
        ArrowLine,	//箭头线
        ParallelLine,	//平行线
        FibonacciLine,  //费波那契  
        GannLine,	//江恩线
        AmplitudeRuler,	//振幅尺	
        TimeRuler,	//时间尺	
        WaveRuler,	//波段尺

        ChannelLine,	//通道线
        SpeedResistance,	//速度阻力线
        eraser,	//橡皮 
        /// <summary>
        /// Max is a count sentinel, not a tool. Keep it last.
        /// </summary>
        Max,	
    }

    internal enum ViewToolsID
    {
        nothing,//0
        vcut_frm,//1
        hcut_frm,
        share_time,
        delobj,//4
        share_code,
        index_code,
        rela_code,
        industry_code,
        link_index_code,//9
        warrant_code,
        affiliated_code,
        rela_industry_concept,
        rela_ustock_astock,
        rela_so_share_code,//14
        /// <summary>
        /// Ids below MIN_TOOLS_ID are view commands; the drawing tools come after it.
        /// </summary>
        MIN_TOOLS_ID,//15

        Single_Line,//16线形
        Arc_Line,
        Round_Line,
        Volution_Line,
        Rect_Line,//20
        Arrow_up,//箭头
        Text,//文字
        Gold_LineH,//黄金线
        Gold_LineV,
        Same_LineH, //等距线
        Same_LineV,
        FIB_Line,//菲波
        Lucas_Line,
        Speed_Line,//速度
        Gan_Line,//甘氏扇形
        FIBTime_Line,//菲波时间
        FIBRound_Line,//菲波圆
        SameRound_Line,//等距圆
        Regress_Band,//回归带
        Regress_ExBand,// Regress_StandBand回归标准β带
        Regress_Line,//回归线 
        JiangEn_Box,//江恩箱形图
        Fork_Line,//叉线 //叉形线
        Adjust_Line,
        Arrow_Down,//向下箭头
        Area_Static,
        Del_ALL ,
        Del_One ,//选择删除当个画线工具
        Hide_All ,
        Show_ALL ,
        Magnet ,
        Para_LineEx ,
        Radial_Line,//径向线
        Beel_Line,//轮形线
        MultiCircle,//同心圆
        Spire_Line,//螺线
        Scale_Line,//四分支形线
        Select_Wave ,//标记点列
        Hor_Line ,
        Ver_Line ,
        Eight_Wave_Line ,//八浪形线
        Five_Wave_Line ,//五点形线
        Three_Wave_Line ,
        HeadShoulders_Wave_Line ,
        MW_Wave_Line ,
        Sentine_Line ,//警戒线
        Arrow_Single_Line,
        FreePeriod_Line,
        Up_Access_Line,
        Down_Access_Line,
        Linear_Regression_Line,//趋势线性回归
        Text_Expression_line,
        Text_BiaoZhu_Line,
        Text_Price_Line,
        True_Circle,
        Parabola_Line,//抛物线
        MultiArc_Line,//多段圆弧线
        FischerRound_Line,//菲舍尔圆
        Sinusoidal_Line,//正弦波形线
        ThreePoint_Line,//斐波那奇弧
        Standard_Var_Line,//标准差通道
        Symmetrical_Line,//对称角
        SytAngle_Line,//对称角2
        TimeScale_Line,//时间扩展比
        FIBTime2_Line,
        SpeedRes_Line,//速度阻力线
        GannFan_Line,//江恩扇形线
        Triangle_Line,//三角形
        Rhomboid_Line,//四边形
        HorGoldenSplit_A_Line,//黄金分割线(A)
        HorGoldenSplit_B_Line,//黄金分割线(B)
        Target_Measure_Line,//目标兵法
        Magnitude_Foot_Line,//振幅脚线
        Wave_Foot_Line,//波段脚线
        Cancel_Point_Line,//撤销点线
        Mul_Passage_Line,//多空通道线
        Mul_Fence_Line,//多空双平行通道
        Andrew_Pichfork_Line,//安德鲁斯干草叉
        Free_Fischer_Line,//自由菲舍尔//菲舍尔轴
        Time_Space_Rectangle,//时空矩形
        Linear_Regression_LineEx,//趋势线性回归
        NewBox_Line,//新箱形图

        //for iworker 
        IWC_Press_line,//压上线
        IWC_Gold_line,//支下线


        /// <summary>
        /// Upper bound for drawing tool ids. New tools go before it.
        /// </summary>
        MAX_TOOLS_ID,
        //辅助线类型
        START_EX_RALA = 101, //辅助线基于此ID
        rela_code_ah = 102,

    }
}
