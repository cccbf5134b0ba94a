/*
 * Groups one settings object per drawing tool. Each object is created with its parameterless
 * constructor when the holder is built, so no member starts out null. InitListConfigs then runs
 * InitLinePropertyConfigs on the eleven tools that have that step. The other members need no call
 * beyond construction. Because each member is its own instance, changing one tool's settings
 * leaves the others untouched.
 */
using Weldalio.UI;

namespace Weldalio.DrawLineLib
{
    /// <summary>
    /// Lang3Line, Lang5Line and Lang8Line start with the same defaults: DashLineType 0,
    /// PropertyApplyNewLine on, brush key Yellow6, thickness 1, opacity 1 and text marks shown.
    /// </summary>
    public class NewDrawlineDefaultProperty
    {
        /// <summary>
        /// Works only on the instances held at the time of the call. A member replaced afterwards,
        /// for example by assigning a new object, is not initialized until this method runs again.
        /// </summary>
        public void InitListConfigs()
        {
            // The calls run in this order. If any of these members has been set to null, the call
            // throws at that member and the members after it stay uninitialized.
            this.AndrewPichforkLine.InitLinePropertyConfigs();
            this.GoldenSectionLine.InitLinePropertyConfigs();
            this.JiangEnAngleLine.InitLinePropertyConfigs();
            this.SpeedResistance.InitLinePropertyConfigs();
            this.ResistanceArchLine.InitLinePropertyConfigs();
            this.TargetMeasureLine.InitLinePropertyConfigs();
            this.WaveRuler.InitLinePropertyConfigs();
            this.RegressionLine.InitLinePropertyConfigs();
            this.PercentageLine.InitLinePropertyConfigs();
            this.BullProfitLoss.InitLinePropertyConfigs();
            this.BearProfitLoss.InitLinePropertyConfigs();
        }


        //泰勒线属性
        public Lang3Line Lang3Line { get; set; } = new Lang3Line();
        //斐波线属性
        public Lang5Line Lang5Line { get; set; } = new Lang5Line();   
        //江恩线属性
        public Lang8Line Lang8Line { get; set; } = new Lang8Line();  
        //振幅标尺
        public AmplitudeRuler AmplitudeRuler { get; set; } = new AmplitudeRuler();
        //安德鲁线
        public AndrewPichforkLine AndrewPichforkLine { get; set; } = new AndrewPichforkLine();
        //箭头
        public ArrowLine ArrowLine { get; set; } = new ArrowLine();
        //向下箭头标记符
        public ArrowMarkDown ArrowMarkDown { get; set; } = new ArrowMarkDown();  
        //箭头标记符  
        public ArrowMarker ArrowMarker { get; set; } = new ArrowMarker(); 

        //向上箭头标记符
        public ArrowMarkUp ArrowMarkUp { get; set; } = new ArrowMarkUp();   

        //文本批注
        public Callout Callout { get; set; } = new Callout();

        //通道线
        public ChannelLine ChannelLine { get; set; } = new ChannelLine();  
        //椭圆
        public Ellipse Ellipse { get; set; } = new Ellipse();    
        //黄金矩形
        public FenceLine FenceLine { get; set; } = new FenceLine();   
        //斐波周期线
        public FibPeriodLine FibPeriodLine { get; set; } = new FibPeriodLine();
        //黄金分割线
        public GoldenSectionLine GoldenSectionLine { get; set; } = new GoldenSectionLine();  
        /// <summary>
        /// Created at construction like every member here, so it is never null unless a caller
        /// assigns null.
        /// </summary>
        public HalfLine HalfLine { get; set; } = new HalfLine();
        //水平线
        public HorizonLine HorizonLine { get; set; } = new HorizonLine();   
        //江恩角度线
        public JiangEnAngleLine JiangEnAngleLine { get; set; } = new JiangEnAngleLine();  
        //直线
        public Line Line { get; set; } = new Line();
        //矩形
        public NewBoxLine NewBoxLine { get; set; } = new NewBoxLine();
        //平行线
        public ParallelLine ParallelLine { get; set; } = new ParallelLine();   
        //路径
        public PathLine PathLine { get; set; } = new PathLine();   
        //周期线
        public PeriodLine PeriodLine { get; set; } = new PeriodLine();  
        //直角矩形
        public RectangleLine RectangleLine { get; set; } = new RectangleLine();    
        //阻抗弧线
        public ResistanceArchLine ResistanceArchLine { get; set; } = new ResistanceArchLine();   
        //速度阻力线
        public SpeedResistance SpeedResistance { get; set; } = new SpeedResistance();    
        //射线
        public StraightLine StraightLine { get; set; } = new StraightLine();
        //目标度量线
        public TargetMeasureLine TargetMeasureLine { get; set; } = new TargetMeasureLine();  
        //文本
        public Text Text { get; set; } = new Text();
        //时间标尺
        public TimeRuler TimeRuler { get; set; } = new TimeRuler();
        //趋势真圆线
        public TrueCircle TrueCircle { get; set; } = new TrueCircle();  
        //竖线
        public VerticalLine VerticalLine { get; set; } = new VerticalLine();    
        //波浪标尺
        public WaveRuler WaveRuler { get; set; } = new WaveRuler();    

        //涂鸦
        public Graffiti Graffiti { get; set; } = new Graffiti();   
        //回归线
        public RegressionTrend RegressionLine { get; set; } = new RegressionTrend();  
        //百分比线
        public PercentageLine PercentageLine { get; set; } = new PercentageLine();
        //三角线三角线
        public Triangle TriangleLine { get; set; } = new Triangle();
        //多头止盈止损交易线
        public BullProfitLossLine BullProfitLoss { get; set; } = new BullProfitLossLine();  
        //空头止盈止损交易线
        public BearProfitLossLine BearProfitLoss { get; set; } = new BearProfitLossLine();  
        //旗形通道
        public FlagChannelLine FlagChannel { get; set; } = new FlagChannelLine();  
    }
}
