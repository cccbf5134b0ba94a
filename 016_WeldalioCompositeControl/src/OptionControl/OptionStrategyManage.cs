/*
 * Builds a fixed catalog of option strategy descriptions and exposes it two ways: as a lookup
 * keyed by strategy type, and as three tiered observable collections. The constructor calls
 * InitOptionStrategyDic. That method creates each OptionStrategy with its text, leg count and
 * per-leg form lists, and attaches label-and-brush tag pairs. It then registers the same objects
 * in the dictionary and in one tier list each. The tag pairs are instance fields whose
 * initializers run before the constructor body, which is what lets the build method read them.
 * Instance hands callers one lazily created catalog, and a separate user collection starts out
 * empty.
 */
using Weldalio.Interface;
using Weldalio.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Jalsavan.Sdk;

namespace Weldalio.CompositeControl.OptionControl
{
	/// <summary>
	/// The strategy objects are shared by reference between DicAllStrategies and the tier lists. A
	/// change made to a strategy through one of them shows up in the others as well.
	/// </summary>
	public class OptionStrategyManage
	{
		/// <summary>
		/// Backing field for Instance. It stays null until Instance is first read.
		/// </summary>
		private static OptionStrategyManage? _instance;
		/// <summary>
		/// Creates the catalog on first access and returns that same object on every later read.
		/// The first read therefore pays for the whole InitOptionStrategyDic build.
		/// </summary>
		public static OptionStrategyManage Instance
		{
			get { return _instance ?? (_instance = new OptionStrategyManage()); }
		}
		/// <summary>
		/// Each tag pairs a label with a brush. KeyValuePair is a struct, but the Brush inside it
		/// is a reference, so every strategy given this tag ends up holding the same brush object.
		/// The Theme lookup runs when this instance's field initializers run, which is before the
		/// constructor body.
		/// </summary>
		private KeyValuePair<string, Brush> _bullMarketKvp = new KeyValuePair<string, Brush>("牛市", Theme.Brushes[BrushKeys.Red6]);
		/// <summary>
		/// Uses a different theme brush key from the bull tag. Otherwise it is built the same way
		/// and shared the same way.
		/// </summary>
		private KeyValuePair<string, Brush> _bearMarketKvp = new KeyValuePair<string, Brush>("熊市", Theme.Brushes[BrushKeys.Green6]);
		/// <summary>
		/// Static, so it exists before any of the instance field initializers below read it. This
		/// one fully opaque brush (alpha 0xFF) backs all four profit and loss tags, so changing it
		/// changes all four.
		/// </summary>
		private static readonly Brush _yellowBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0x95, 0x00));
		private KeyValuePair<string, Brush> _limitProfitKvp = new KeyValuePair<string, Brush>("盈利有限", _yellowBrush);
		private KeyValuePair<string, Brush> _unlimitProfitKvp = new KeyValuePair<string, Brush>("盈利无限", _yellowBrush);
		private KeyValuePair<string, Brush> _limitLostKvp = new KeyValuePair<string, Brush>("亏损有限", _yellowBrush);
		private KeyValuePair<string, Brush> _unlimitLostKvp = new KeyValuePair<string, Brush>("亏损无限", _yellowBrush);

		/// <summary>
		/// Direction tags for neutral and two-way strategies. Like the bull and bear tags, they
		/// take their brushes from the theme.
		/// </summary>
		private KeyValuePair<string, Brush> _neutralKvp = new KeyValuePair<string, Brush>("中性", Theme.Brushes[BrushKeys.Blue6]);
		private KeyValuePair<string, Brush> _mutualKvp = new KeyValuePair<string, Brush>("双向", Theme.Brushes[BrushKeys.Purple6]);

		/// <summary>
		/// Keyed by OptionStrategyType and filled with 24 entries by InitOptionStrategyDic.
		/// Dictionary.Add throws ArgumentException on a repeated key, so a new strategy must use a
		/// type that is not yet registered, or construction fails.
		/// </summary>
		private Dictionary<OptionStrategyType, OptionStrategy> _dicAllStrategies = new Dictionary<OptionStrategyType, OptionStrategy>();
		/// <summary>
		/// Returns the live dictionary, not a copy. Any caller that adds or removes entries changes
		/// the catalog for every other user of this instance.
		/// </summary>
		public Dictionary<OptionStrategyType, OptionStrategy> DicAllStrategies
		{
			get { return _dicAllStrategies; }
		}
		/// <summary>
		/// Basic tier with five strategies. One of them is the generic SingleLeg entry, which has
		/// no form lists or tags.
		/// </summary>
		private ObservableCollection<OptionStrategy> _listBasicStrategies = new ObservableCollection<OptionStrategy>();
		public ObservableCollection<OptionStrategy> ListBasicStrategies
		{
			get { return _listBasicStrategies; }
		}
		/// <summary>
		/// Medium tier with eleven strategies: the four spread types, the four butterfly types,
		/// StraddleBuy, StranglesBuy and Collar.
		/// </summary>
		private ObservableCollection<OptionStrategy> _listMediumStrategies = new ObservableCollection<OptionStrategy>();
		public ObservableCollection<OptionStrategy> ListMediumStrategies
		{
			get { return _listMediumStrategies; }
		}
		/// <summary>
		/// Advanced tier with eight strategies: the two single-leg sells, StraddleSell,
		/// StranglesSell and the four IronCondor types. Across the three tier lists, each
		/// dictionary entry appears exactly once.
		/// </summary>
		private ObservableCollection<OptionStrategy> _listAdvancedStrategies = new ObservableCollection<OptionStrategy>();
		public ObservableCollection<OptionStrategy> ListAdvancedStrategies
		{
			get { return _listAdvancedStrategies; }
		}
		/// <summary>
		/// No code in this class adds to this collection, so it starts empty and holds only what
		/// callers put in it.
		/// </summary>
		private ObservableCollection<OptionStrategy> _diyStraties = new ObservableCollection<OptionStrategy>();
		public ObservableCollection<OptionStrategy> DiyStraties
		{
			get { return _diyStraties; }
			// Replaces the collection object itself. Anyone still holding the previous reference
			// keeps the old collection, and this setter raises no change notification.
			set { _diyStraties = value; }
		}
		/// <summary>
		/// The constructor assigns this field. The object is never added to the dictionary or to a
		/// tier list, so DicAllStrategies has no entry for OptionStrategyType.None.
		/// </summary>
		private OptionStrategy? _noneStrategy;
		public OptionStrategy NoneStrategy
		{
			get
			{
				// The constructor has already assigned the field, so this branch builds an object
				// only if the field is null when read. Otherwise every read returns the same
				// instance.
				if (_noneStrategy == null)
				{
					_noneStrategy = new OptionStrategy
					{
						StrategyType = OptionStrategyType.None,
					};
				}
				return _noneStrategy;
			}
		}
		/// <summary>
		/// Public, so besides Instance, each new call builds its own full catalog whose strategy
		/// objects are distinct from those Instance exposes. The tag fields are already set by the
		/// time this body runs.
		/// </summary>
		public OptionStrategyManage()
		{
			InitOptionStrategyDic();
		}


		/// <summary>
		/// Creates all 24 strategies as locals first and registers them only at the end. If
		/// building throws, the dictionary and lists stay empty rather than half filled. It is
		/// called only from the constructor. A second call on the same instance would throw at the
		/// first Dictionary.Add because the keys already exist.
		/// </summary>
		private void InitOptionStrategyDic()
		{
			// Sets the backing field directly so that NoneStrategy returns this object. It carries
			// nothing but its type.
			_noneStrategy = new OptionStrategy
			{
				StrategyType = OptionStrategyType.None,
			};
			// LegCount, OptionLegsFormDic and tags are not set here, so they keep OptionStrategy's
			// defaults. The entry is registered under SingleLeg and is first in the basic tier.
			var singleStrategy = new OptionStrategy
			{
				StrategyName = "单腿期权",
				StrategyKindStr = "单腿",
				StrategyType = OptionStrategyType.SingleLeg,
			};

			#region 一、基础策略

			#region 1策略：买入认购
			// In every strategy here, the Second and First lists hold exactly LegCount elements.
			// This one has LegCount 1, so each list has one value, and that match must be kept
			// when legs are edited. The values are boxed as object, so a reader must unbox them
			// with the stored type: bool for Second and First, and int for Sender and IsBuy.
			var singleCallStrategy = new OptionStrategy
			{
				StrategyName = "买入认购",
				StrategyKindStr = "基础",
				ApplySceneStr = "投资者认为标的的资产大幅上涨",
				FeaturesStr = "盈利优先，亏损有限",
				OperateStr = "买入一张行权价为A的认购期权",
				StrategyType = OptionStrategyType.SingleCall,
				LegCount = 1,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { true } },
					{ OptionLegsFormType.First, new List<object>() { true } },
				},

			};
			// OptionStrategyTagDic is never assigned in this file. OptionStrategy must therefore
			// already supply it non-null for these AddKvp calls to work. The profit and loss tags
			// here both carry the one static brush.
			singleCallStrategy.OptionStrategyTagDic.AddKvp(_bullMarketKvp);
			singleCallStrategy.OptionStrategyTagDic.AddKvp(_unlimitProfitKvp);
			singleCallStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);

			#endregion
			#region 2策略：买入认沽
			// Sets GroupSecurityIsCall to false. Strategies that leave the property out keep
			// whatever default OptionStrategy gives it.
			var singlePotStrategy = new OptionStrategy
			{
				StrategyName = "买入认沽",
				StrategyKindStr = "基础",
				ApplySceneStr = "投资者认为标的资产大幅下跌",
				FeaturesStr = "盈利接近无限，亏损有限",
				OperateStr = "买入一张行权价为A的认沽期权",
				StrategyType = OptionStrategyType.SinglePot,
				LegCount = 1,
				GroupSecurityIsCall = false,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { true} },
					{ OptionLegsFormType.First, new List<object>() { false } },
				},
			};
			singlePotStrategy.OptionStrategyTagDic.AddKvp(_bearMarketKvp);
			singlePotStrategy.OptionStrategyTagDic.AddKvp(_unlimitProfitKvp);
			singlePotStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);

			#endregion
			#region 3策略：备兑策略
			// One of three strategies with a Sender entry, the others being ProtectivePut and
			// Collar. Each Sender list holds the single boxed int 1, even where LegCount is 2.
			var coverbyCallStrategy = new OptionStrategy
			{
				StrategyName = "备兑策略",
				StrategyKindStr = "获取收入",
				ApplySceneStr = "投资者对标的资产的前景持中性或温和看涨态度。投资者希望在持有标的资产的同时增加收入",
				FeaturesStr = "盈利有限，最佳情况下风险中性。如果标的资产价格大幅上涨，投资者可能会因为期权被行使而失去部分潜在收益",
				OperateStr = "买入一手标的合约，卖出一张行权价为A的认购期权",
				StrategyType = OptionStrategyType.CoveredByCall,
				LegCount = 1,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { false} },
					{ OptionLegsFormType.First, new List<object>() { true} },
					{OptionLegsFormType.Sender, new List<object>{1 } }
				},
			};
			// Gets a single tag. Tag counts across the catalog run from one (here) to three, so
			// nothing should rely on a fixed number of tags per strategy.
			coverbyCallStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			#endregion
			#region 4策略：持保策略
			// Uses the same three form keys as the covered call. It is tagged only with profit and
			// loss and gets no direction tag.
			var protectivePutStrategy = new OptionStrategy
			{
				StrategyName = "持保策略",
				StrategyKindStr = "对冲风险",
				ApplySceneStr = "投资者对标的资产的长期价值持乐观态度，但希望保护自己免受短期价格波动的影响。投资者预计市场可能会出现下跌，但不希望放弃持有的标的资产",
				FeaturesStr = "盈利无限，亏损有限。如果标的资产价格上涨，投资者仍然享有上涨的收益，但收益可能会受到支付的权利金的影响",
				OperateStr = "买入一手标的合约，买入一张行权价为A的认沽期权",
				StrategyType = OptionStrategyType.ProtectivePut,
				LegCount = 1,
				GroupSecurityIsCall = false,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { true} },
					{ OptionLegsFormType.First, new List<object>() { false} },
					{ OptionLegsFormType.Sender, new List<object>() { 1 } },
				},
			};
			protectivePutStrategy.OptionStrategyTagDic.AddKvp(_unlimitProfitKvp);
			protectivePutStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);
			#endregion 

			#endregion
			#region 中级策略
			#region 5策略：牛市认沽价差
			// LegCount 2, so both form lists hold two values. Values at the same index belong
			// together and must be edited or reordered in step.
			var bullPotStrategy = new OptionStrategy
			{
				StrategyName = "牛市认沽价差",
				StrategyKindStr = "垂直价差",
				ApplySceneStr = "预期标的资产在未来会小幅上涨，或者不想承受卖出认沽期权的无限潜在风险的情况",
				FeaturesStr = "亏损有限，最大损失为行权价差减去权利金净收入。盈利有限，最大盈利为权利金净收入",
				OperateStr = "买入一张行权价为A的认沽期权，卖出一张行权价为B的认沽期权",
				StrategyType = OptionStrategyType.BullPotSpread,
				LegCount = 2,
				GroupSecurityIsCall = false,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { true,false } },
					{ OptionLegsFormType.First, new List<object>() { false,false} },
				},
			};
			// The two vertical spreads for each direction carry the same pair of limited tags and
			// no direction tag.
			bullPotStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			bullPotStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);
			#endregion
			#region 6策略：牛市认购价差
			// Differs from the previous entry in its all-true First list and in leaving
			// GroupSecurityIsCall unset, so that property keeps its default.
			var bullCallStrategy = new OptionStrategy
			{
				StrategyName = "牛市认购价差",
				StrategyKindStr = "垂直价差",
				ApplySceneStr = "预期标的资产在未来会小幅上涨，或者希望减少买入认购期权所支付的权利金成本的情况",
				FeaturesStr = "亏损有限，最大损失为权利金净支出。盈利有限，最大盈利为行权价差减去权利金净支出",
				OperateStr = "买入一张行权价为A的认购期权，卖出一张行权价为B的认购期权",
				StrategyType = OptionStrategyType.BullCallSpread,
				LegCount = 2,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { true,false } },
					{ OptionLegsFormType.First, new List<object>() { true,true} },
				},
			};
			bullCallStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			bullCallStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);
			#endregion
			#region 7策略：熊市认购价差
			// The Second list is reversed relative to the bull call spread, {false,true} against
			// {true,false}, while First stays all true.
			var bearCallStrategy = new OptionStrategy
			{
				StrategyName = "熊市认购价差",
				StrategyKindStr = "垂直价差",
				ApplySceneStr = "预期标的资产在未来会小幅下跌，或者减少买入认购期权所支付的权利金成本的情况",
				FeaturesStr = "亏损有限，最大损失为行权价差减去权利金净收入。盈利有限，最大盈利为权利金净收入",
				OperateStr = "卖出一张行权价为A的认购期权，买入一张行权价为B的认购期权",
				StrategyType = OptionStrategyType.BearCallSpread,
				LegCount = 2,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { false,true } },
					{OptionLegsFormType.First, new List<object>() {true, true} },
				},
			};
			bearCallStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			bearCallStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);
			#endregion
			#region 8策略：熊市认沽价差
			// Mirrors the bull put spread in the same way: Second becomes {false,true}, First
			// stays all false, and GroupSecurityIsCall is false.
			var bearPotStrategy = new OptionStrategy
			{
				StrategyName = "熊市认沽价差",
				StrategyKindStr = "垂直价差",
				ApplySceneStr = "预期标的资产在未来会小幅下跌，或者不想承受卖出认沽期权的无限潜在风险的情况",
				FeaturesStr = "亏损有限，最大损失为权利金净支出。盈利有限，最大盈利为行权价差减去权利金净支出",
				OperateStr = "卖出一张行权价为A的认沽期权，买入一张行权价为B的认沽期权",
				StrategyType = OptionStrategyType.BearPotSpread,
				LegCount = 2,
				GroupSecurityIsCall = false,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { false,true } },
					{OptionLegsFormType.First, new List<object>() {false, false} },
				},
			};
			bearPotStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			bearPotStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);
			#endregion
			#region 9策略：买入认购蝶式
			// Adds a third form key, IsBuy, holding the boxed ints {1,2,1}, one per leg. Only the
			// four butterfly entries use IsBuy, and all four use these same three values.
			var butterflySpreadStrategy = new OptionStrategy
			{
				StrategyName = "买入认购蝶式",
				StrategyKindStr = "中性",
				ApplySceneStr = "投资者认为标的资产后续是区间震荡行情",
				FeaturesStr = "亏损有限。盈利有限，盈利范围比亏损范围小，一旦行情波动较大则会亏损",
				OperateStr = "买入一张行权价为A的认购期权，卖出两张行权价为B的认购期权，买入一张行权价为C的认购期权",
				StrategyType = OptionStrategyType.ButterflySpreadBuy,
				LegCount = 3,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { true,false, true } },
					{OptionLegsFormType.First, new List<object>() {true, true,true} },
					{OptionLegsFormType.IsBuy, new List<object>() {1,2,1 } },
				},
			};
			butterflySpreadStrategy.OptionStrategyTagDic.AddKvp(_neutralKvp);
			butterflySpreadStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			butterflySpreadStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);
			#endregion
			#region 10策略：买入认沽蝶式
			// Same Second and IsBuy lists as the call butterfly. Only First (all false) and
			// GroupSecurityIsCall differ.
			var butterflySpreadPotStrategy = new OptionStrategy
			{
				StrategyName = "买入认沽蝶式",
				StrategyKindStr = "中性",
				ApplySceneStr = "投资者认为标的资产后续是区间震荡行情",
				FeaturesStr = "亏损有限。盈利有限，盈利范围比亏损范围小，一旦行情波动较大则会亏损",
				OperateStr = "买入一张行权价为A的认沽期权，卖出两张行权价为B的认沽期权，买入一张行权价为C的认沽期权",
				StrategyType = OptionStrategyType.ButterflySpreadPot,
				LegCount = 3,
				GroupSecurityIsCall = false,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { true,false, true } },
					{OptionLegsFormType.First, new List<object>() {false, false, false} },
					{OptionLegsFormType.IsBuy, new List<object>() {1,2,1 } },
				},
			};
			butterflySpreadPotStrategy.OptionStrategyTagDic.AddKvp(_neutralKvp);
			butterflySpreadPotStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			butterflySpreadPotStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);
			#endregion
			#region 11策略：卖出认购蝶式
			// The sell butterflies flip Second to {false,true,false} but keep IsBuy at {1,2,1}.
			// The integer list does not follow the booleans in Second.
			var butterflySpreadCallSellStrategy = new OptionStrategy
			{
				StrategyName = "卖出认购蝶式",
				StrategyKindStr = "双向波动",
				ApplySceneStr = "投资者认为后续行情会向上突破或向下突破的可能性较大，但上涨幅度或下跌幅度不大",
				FeaturesStr = "亏损有限，盈利范围会亏损范围要大。盈利有限",
				OperateStr = "卖出一张行权价为A的认购期权，买入两张行权价为B的认购期权，卖出一张行权价为C的认购期权",
				StrategyType = OptionStrategyType.ButterflySpreadCallSell,
				LegCount = 3,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { false,true , false } },
					{OptionLegsFormType.First, new List<object>() {true, true,true} },
					{OptionLegsFormType.IsBuy, new List<object>() {1,2,1 } },
				},
			};
			butterflySpreadCallSellStrategy.OptionStrategyTagDic.AddKvp(_mutualKvp);
			butterflySpreadCallSellStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			butterflySpreadCallSellStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);

			#endregion
			#region 12策略：卖出认沽蝶式
			// Put version of the entry above: First is all false and GroupSecurityIsCall is false.
			// The rest of the lists match.
			var butterflySpreadPotSellStrategy = new OptionStrategy
			{
				StrategyName = "卖出认沽蝶式",
				StrategyKindStr = "双向波动",
				ApplySceneStr = "投资者认为后续行情会向上突破或向下突破的可能性较大，但上涨幅度或下跌幅度不大",
				FeaturesStr = "亏损有限，盈利范围会亏损范围要大。盈利有限",
				OperateStr = "卖出一张行权价为A的认沽期权，买入两张行权价为B的认沽期权，卖出一张行权价为C的认沽期权",
				StrategyType = OptionStrategyType.ButterflySpreadPotSell,
				LegCount = 3,
				GroupSecurityIsCall = false,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { false,true , false } },
					{OptionLegsFormType.First, new List<object>() {false, false,false} },
					{OptionLegsFormType.IsBuy, new List<object>() {1,2,1 } },
				},
			};
			butterflySpreadPotSellStrategy.OptionStrategyTagDic.AddKvp(_mutualKvp);
			butterflySpreadPotSellStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			butterflySpreadPotSellStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);
			#endregion
			#region 13策略：买入跨式
			// Together with StraddleSell, one of only two strategies that set
			// SelectTwoWayIndexList, both to {0}. All other entries leave it at OptionStrategy's
			// default.
			var straddleStrategy = new OptionStrategy
			{
				StrategyName = "买入跨式",
				StrategyKindStr = "双向波动",
				ApplySceneStr = "预期标的资产会有大幅波动，但不确定是上涨还是下跌；或者希望利用即将到来的新闻事件或财报发布等事件的影响带来大幅波动来对冲风险",
				FeaturesStr = "盈利无限，亏损有限。时间的流逝带来的时间价值衰减会降低组合的收益；成本比勒式更高",
				OperateStr = "买入一张行权价为A的认购期权，买入一张行权价为A的认沽期权",
				StrategyType = OptionStrategyType.StraddleBuy,
				LegCount = 2,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { true, true } },
					{OptionLegsFormType.First, new List<object>() {true,false } },
				},
				SelectTwoWayIndexList = new List<int> { 0 }
			};
			// Two-way tag plus unlimited profit and limited loss. The same three tags go on the
			// strangle below.
			straddleStrategy.OptionStrategyTagDic.AddKvp(_mutualKvp);
			straddleStrategy.OptionStrategyTagDic.AddKvp(_unlimitProfitKvp);
			straddleStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);

			#endregion
			#region 14策略：买入勒式
			// Unlike the straddle, it sets no SelectTwoWayIndexList. Its First list starts with
			// false rather than true, together with GroupSecurityIsCall false.
			var stranglesStrategy = new OptionStrategy
			{
				StrategyName = "买入勒式",
				StrategyKindStr = "双向波动",
				ApplySceneStr = "预期标的资产会有大幅波动，但不确定是上涨还是下跌；或者希望利用即将到来的新闻事件或财报发布等事件的影响带来大幅波动来对冲风险",
				FeaturesStr = "盈利无限，亏损有限。时间的流逝带来的时间价值衰减会降低组合的收益",
				OperateStr = "买入一张行权价为A的认沽期权，买入一张行权价为B的认购期权",
				StrategyType = OptionStrategyType.StranglesBuy,
				LegCount = 2,
				GroupSecurityIsCall = false,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { true, true } },
					{OptionLegsFormType.First, new List<object>() {false,true } },
				},
			};
			stranglesStrategy.OptionStrategyTagDic.AddKvp(_mutualKvp);
			stranglesStrategy.OptionStrategyTagDic.AddKvp(_unlimitProfitKvp);
			stranglesStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);
			#endregion

			#endregion
			#region 高级用户
			#region 15策略：领子策略
			// The tier comes from the list this object is added to at the end of the method
			// (medium), not from the region it sits in. Its Sender list has one element, while
			// LegCount and the other two lists are 2.
			var collarStrategy = new OptionStrategy
			{
				StrategyName = "领子策略",
				StrategyKindStr = "其他",
				ApplySceneStr = "投资者对市场持中性或温和看跌态度。投资者希望保护持有的标的资产免受大幅下跌的影响，但愿意接受一定的收益限制",
				FeaturesStr = "亏损有限，盈利有限",
				OperateStr = "买入一张行权价为A的认沽期权，买入一手标的合约，卖出一张行权价为B的认购期权",
				StrategyType = OptionStrategyType.Collar,
				LegCount = 2,
				GroupSecurityIsCall = false,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { true,false } },
					{OptionLegsFormType.First, new List<object>() {false, true,} },
					{OptionLegsFormType.Sender, new List<object>{1 } }
				},
			};
			// Gets the bull tag plus both limited tags.
			collarStrategy.OptionStrategyTagDic.AddKvp(_bullMarketKvp);
			collarStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			collarStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);
			#endregion
			#region 16策略：卖出认购
			// One of exactly four strategies tagged with unlimited loss; the others are
			// SinglePotSell, StraddleSell and StranglesSell. All four are in the advanced list.
			var singleCallSellStrategy = new OptionStrategy
			{
				StrategyName = "卖出认购",
				StrategyKindStr = "裸空",
				ApplySceneStr = "投资者认为标的资产不会上涨，且下跌幅度也不大",
				FeaturesStr = "只要标的资产行情波动不大，时间衰减可以提升收益。亏损接近无限，一旦资产往大涨，需要承担巨大损失",
				OperateStr = "卖出一张行权价为A的认购期权",
				StrategyType = OptionStrategyType.SingleCallSell,
				LegCount = 1,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { false} },
					{OptionLegsFormType.First, new List<object>() { true } },
				}
			};
			// Direction tag is bear, while the mirrored put sell below takes bull.
			singleCallSellStrategy.OptionStrategyTagDic.AddKvp(_bearMarketKvp);
			singleCallSellStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			singleCallSellStrategy.OptionStrategyTagDic.AddKvp(_unlimitLostKvp);
			#endregion
			#region 17策略：卖出认沽
			var singlePotSellStrategy = new OptionStrategy
			{
				StrategyName = "卖出认沽",
				StrategyKindStr = "裸空",
				ApplySceneStr = "投资者认为标的资产不会下跌，且上涨幅度也不大",
				FeaturesStr = "只要标的资产行情波动不大，时间衰减可以提升收益。亏损接近无限，一旦资产往大跌，需要承担巨大损失",
				OperateStr = "卖出一张行权价为A的认沽期权",
				StrategyType = OptionStrategyType.SinglePotSell,
				LegCount = 1,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { false } },
					{OptionLegsFormType.First, new List<object>() { false } },
				},
			};
			// Same tag pattern as the call sell, with bull as the direction.
			singlePotSellStrategy.OptionStrategyTagDic.AddKvp(_bullMarketKvp);
			singlePotSellStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			singlePotSellStrategy.OptionStrategyTagDic.AddKvp(_unlimitLostKvp);
			#endregion
			#region 18策略：卖出跨式
			// Shares SelectTwoWayIndexList {0} with StraddleBuy. Both of its Second values are
			// false.
			var straddleSellStrategy = new OptionStrategy
			{
				StrategyName = "卖出跨式",
				StrategyKindStr = "中性",
				ApplySceneStr = "用户在市场方向是中立的，即预期市场将在某个特定价格区间内小幅震荡",
				FeaturesStr = "只要标的资产行情波动不大，时间衰减可以提升收益。盈利有限和亏损无限",
				OperateStr = "卖出一张行权价为A的认购期权，卖出一张行权价为A的认沽期权",
				StrategyType = OptionStrategyType.StraddleSell,
				LegCount = 2,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { false,false} },
					{ OptionLegsFormType.First, new List<object>() {true,false} },
				},
				SelectTwoWayIndexList = new List<int> { 0 }
			};
			// Neutral tag with limited profit and unlimited loss. The short strangle below carries
			// the same three tags.
			straddleSellStrategy.OptionStrategyTagDic.AddKvp(_neutralKvp);
			straddleSellStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			straddleSellStrategy.OptionStrategyTagDic.AddKvp(_unlimitLostKvp);

			#endregion
			#region 19策略：卖出勒式
			// Same Second list as the short straddle. First starts with false, together with
			// GroupSecurityIsCall false.
			var stranglesSellStrategy = new OptionStrategy
			{
				StrategyName = "卖出勒式",
				StrategyKindStr = "中性",
				ApplySceneStr = "用户在市场方向是中立的，即预期市场将在某个特定价格区间内小幅震荡",
				FeaturesStr = "只要标的资产行情波动不大，时间衰减可以提升收益；盈利范围比跨式更大。盈利有限和亏损无限。最大盈利不如跨式",
				OperateStr = "卖出一张行权价为A的认沽期权，卖出一张行权价为B的认购期权",
				StrategyType = OptionStrategyType.StranglesSell,
				LegCount = 2,
				GroupSecurityIsCall = false,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { false,false} },
					{ OptionLegsFormType.First, new List<object>() {false,true} },
				},
			};
			stranglesSellStrategy.OptionStrategyTagDic.AddKvp(_neutralKvp);
			stranglesSellStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			stranglesSellStrategy.OptionStrategyTagDic.AddKvp(_unlimitLostKvp);
			#endregion
			#region 20策略：买入认购鹰式
			// Four-leg entries: Second and First each hold four values, and none of the four
			// IronCondor types uses IsBuy or Sender.
			var ironCondorStrategy = new OptionStrategy
			{
				StrategyName = "买入认购鹰式",
				StrategyKindStr = "中性",
				ApplySceneStr = "用户在市场方向是中立的，即预期市场将在某个特定价格区间内小幅震荡",
				FeaturesStr = "亏损有限，盈利范围比蝶式更大。盈利有限，最大盈利比蝶式更小，最大损失更高",
				OperateStr = "买入一张行权价为A的认购期权，卖出一张行权价为B的认购期权，卖出一张行权价为C的认购期权，买入一张行权价为D的认购期权",
				StrategyType = OptionStrategyType.IronCondorCall,
				LegCount = 4,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { true,false,false,true, } },
					{ OptionLegsFormType.First, new List<object>() {true,true,true,true} },
				}
			};
			ironCondorStrategy.OptionStrategyTagDic.AddKvp(_neutralKvp);
			ironCondorStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			ironCondorStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);
			#endregion
			#region 21策略：买入认沽鹰式
			// Put version: same Second list as the entry above, all-false First, and
			// GroupSecurityIsCall false.
			var ironCondorPotStrategy = new OptionStrategy
			{
				StrategyName = "买入认沽鹰式",
				StrategyKindStr = "中性",
				ApplySceneStr = "用户在市场方向是中立的，即预期市场将在某个特定价格区间内小幅震荡",
				FeaturesStr = "亏损有限，盈利范围比买入蝶式更大。盈利有限，最大盈利比买入蝶式更小，最大损失更高",
				OperateStr = "买入一张行权价为A的认沽期权，卖出一张行权价为B的认沽期权，卖出一张行权价为C的认沽期权，买入一张行权价为D的认沽期权",
				StrategyType = OptionStrategyType.IronCondorPot,
				LegCount = 4,
				GroupSecurityIsCall = false,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { true,false,false,true, } },
					{ OptionLegsFormType.First, new List<object>() {false,false,false,false } },
				}
			};
			ironCondorPotStrategy.OptionStrategyTagDic.AddKvp(_neutralKvp);
			ironCondorPotStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			ironCondorPotStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);
			#endregion
			#region 22策略：卖出认购鹰式
			// Second {false,true,true,false} is the mirror of the buying version's
			// {true,false,false,true}. First is unchanged at all true.
			var ironCondorCallSellStrategy = new OptionStrategy
			{
				StrategyName = "卖出认购鹰式",
				StrategyKindStr = "双向波动",
				ApplySceneStr = "投资者认为后续行情会向上突破或向下突破的可能性较大，但上涨幅度或下跌幅度不大",
				FeaturesStr = "亏损有限，最大盈利比卖出蝶式更大，最大损失更小。盈利有限，亏损范围比卖出蝶式更大",
				OperateStr = "卖出一张行权价为A的认购期权，买入一张行权价为B的认购期权，买入一张行权价为C的认购期权，卖出一张行权价为D的认购期权",
				StrategyType = OptionStrategyType.IronCondorCallSell,
				LegCount = 4,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { false, true, true, false } },
					{ OptionLegsFormType.First, new List<object>() {true,true,true,true} },
				}
			};
			ironCondorCallSellStrategy.OptionStrategyTagDic.AddKvp(_mutualKvp);
			ironCondorCallSellStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			ironCondorCallSellStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);
			#endregion
			#region 23策略：卖出认沽鹰式
			// Put version of the selling entry. Only First and GroupSecurityIsCall differ from it.
			var ironCondorPotSellStrategy = new OptionStrategy
			{
				StrategyName = "卖出认沽鹰式",
				StrategyKindStr = "双向波动",
				ApplySceneStr = "投资者认为后续行情会向上突破或向下突破的可能性较大，但上涨幅度或下跌幅度不大",
				FeaturesStr = "亏损有限，最大盈利比卖出蝶式更大，最大损失更小。盈利有限，亏损范围比卖出蝶式更大",
				OperateStr = "卖出一张行权价为A的认沽期权，买入一张行权价为B的认沽期权，买入一张行权价为C的认沽期权，卖出一张行权价为D的认沽期权",
				StrategyType = OptionStrategyType.IronCondorPotSell,
				LegCount = 4,
				GroupSecurityIsCall = false,
				OptionLegsFormDic = new Dictionary<OptionLegsFormType, List<object>>
				{
					{OptionLegsFormType.Second, new List<object>() { false, true, true, false } },
					{ OptionLegsFormType.First, new List<object>() {false,false,false,false} },
				}
			};
			ironCondorPotSellStrategy.OptionStrategyTagDic.AddKvp(_mutualKvp);
			ironCondorPotSellStrategy.OptionStrategyTagDic.AddKvp(_limitProfitKvp);
			ironCondorPotSellStrategy.OptionStrategyTagDic.AddKvp(_limitLostKvp);
			#endregion

			#endregion

			// Registration order does not affect lookups, but each type key may appear only once,
			// because Add throws on a repeat. NoneStrategy is not registered.
			_dicAllStrategies.Add(OptionStrategyType.SingleLeg, singleStrategy);
			_dicAllStrategies.Add(OptionStrategyType.SingleCall, singleCallStrategy);
			_dicAllStrategies.Add(OptionStrategyType.SinglePot, singlePotStrategy);
			_dicAllStrategies.Add(OptionStrategyType.CoveredByCall, coverbyCallStrategy);
			_dicAllStrategies.Add(OptionStrategyType.ProtectivePut, protectivePutStrategy);
			_dicAllStrategies.Add(OptionStrategyType.BullPotSpread, bullPotStrategy);
			_dicAllStrategies.Add(OptionStrategyType.BullCallSpread, bullCallStrategy);
			_dicAllStrategies.Add(OptionStrategyType.BearCallSpread, bearCallStrategy);
			_dicAllStrategies.Add(OptionStrategyType.BearPotSpread, bearPotStrategy);
			_dicAllStrategies.Add(OptionStrategyType.ButterflySpreadBuy, butterflySpreadStrategy);
			_dicAllStrategies.Add(OptionStrategyType.ButterflySpreadPot, butterflySpreadPotStrategy);
			_dicAllStrategies.Add(OptionStrategyType.ButterflySpreadCallSell, butterflySpreadCallSellStrategy);
			_dicAllStrategies.Add(OptionStrategyType.ButterflySpreadPotSell, butterflySpreadPotSellStrategy);
			_dicAllStrategies.Add(OptionStrategyType.StraddleBuy, straddleStrategy);
			_dicAllStrategies.Add(OptionStrategyType.StranglesBuy, stranglesStrategy);
			_dicAllStrategies.Add(OptionStrategyType.Collar, collarStrategy);
			_dicAllStrategies.Add(OptionStrategyType.SingleCallSell, singleCallSellStrategy);
			_dicAllStrategies.Add(OptionStrategyType.SinglePotSell, singlePotSellStrategy);
			_dicAllStrategies.Add(OptionStrategyType.StraddleSell, straddleSellStrategy);
			_dicAllStrategies.Add(OptionStrategyType.StranglesSell, stranglesSellStrategy);
			_dicAllStrategies.Add(OptionStrategyType.IronCondorCall, ironCondorStrategy);
			_dicAllStrategies.Add(OptionStrategyType.IronCondorPot, ironCondorPotStrategy);
			_dicAllStrategies.Add(OptionStrategyType.IronCondorCallSell, ironCondorCallSellStrategy);
			_dicAllStrategies.Add(OptionStrategyType.IronCondorPotSell, ironCondorPotSellStrategy);

			// These adds run inside the constructor, before any other code can reach the
			// collections, so no CollectionChanged handler is attached yet. The add sequence sets
			// the item order of each collection.
			_listBasicStrategies.Add(singleStrategy);
			_listBasicStrategies.Add(singleCallStrategy);
			_listBasicStrategies.Add(singlePotStrategy);
			_listBasicStrategies.Add(coverbyCallStrategy);
			_listBasicStrategies.Add(protectivePutStrategy);

			// Medium order: the four spreads, the four butterflies, the two buying straddle and
			// strangle entries, then the collar.
			_listMediumStrategies.Add(bullPotStrategy);
			_listMediumStrategies.Add(bullCallStrategy);
			_listMediumStrategies.Add(bearCallStrategy);
			_listMediumStrategies.Add(bearPotStrategy);
			_listMediumStrategies.Add(butterflySpreadStrategy);
			_listMediumStrategies.Add(butterflySpreadPotStrategy);
			_listMediumStrategies.Add(butterflySpreadCallSellStrategy);
			_listMediumStrategies.Add(butterflySpreadPotSellStrategy);
			_listMediumStrategies.Add(straddleStrategy);
			_listMediumStrategies.Add(stranglesStrategy);
			_listMediumStrategies.Add(collarStrategy);

			// Advanced order: the single sells, the short straddle and strangle, then the four
			// IronCondor entries. With the two lists above, this covers all 24 dictionary entries
			// once each.
			_listAdvancedStrategies.Add(singleCallSellStrategy);
			_listAdvancedStrategies.Add(singlePotSellStrategy);
			_listAdvancedStrategies.Add(straddleSellStrategy);
			_listAdvancedStrategies.Add(stranglesSellStrategy);
			_listAdvancedStrategies.Add(ironCondorStrategy);
			_listAdvancedStrategies.Add(ironCondorPotStrategy);
			_listAdvancedStrategies.Add(ironCondorCallSellStrategy);
			_listAdvancedStrategies.Add(ironCondorPotSellStrategy);
		}

	}
}
