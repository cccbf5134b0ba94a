/*
 * Hosts an OptionCalculateCtl and feeds it an option strategy plus its leg selection models.
 * Setting the security while visible starts an async fetch of models when the security is in the
 * option-strategy market or the current strategy has one leg, then pushes strategy and models to
 * the control. A market change restarts the feed when one of the held leg securities belongs to
 * that market.
 */
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Weldalio.Widgets;

public class OptionCalculateWidget : Widget, IOptionStrategySecuritiesSettable, ISecuritySettable
{
	private OptionCalculateCtl _optionCalculateCtl = new OptionCalculateCtl
	{
		VerticalAlignment = System.Windows.VerticalAlignment.Top
	};

	private Security _security;

	private OptionStrategy _optionStrategy = OptionStrategyManage.Instance.NoneStrategy;

	private List<OptionStrategySelectModel> _selectModels = new List<OptionStrategySelectModel>();

	private List<Security> _securities = new List<Security>();

	/// <summary>
	/// Incremented on each fetch so that only the most recent request may store its results.
	/// </summary>
	private int _fetchVersion;

	public OptionStrategy CurOptionStrategy
	{
		get
		{
			return _optionStrategy;
		}
		set
		{
			_optionStrategy = value;
		}
	}

	public List<OptionStrategySelectModel> SelectModelList
	{
		get
		{
			return _selectModels;
		}
		set
		{
			_selectModels = value;
			// Keeps the leg securities in step with the models, because MarketChanged scans this
			// list.
			_securities = value.Select((OptionStrategySelectModel item) => item.OptionSecurity).ToList();
		}
	}

	public override bool isLogicSealMember { get; set; } = true;


	public OptionCalculateWidget()
	{
		base.Child = _optionCalculateCtl;
	}

	Security ISecuritySettable.Security { get => security; set => security = value; }

	public Security security
	{
		get
		{
			return _security;
		}
		set
		{
			_security = value;
			// While hidden, the security is only stored; nothing is fetched until a later call.
			if (base.IsVisible)
			{
				SetStrategyAndSelectedModel();
			}
		}
	}

	private async void SetStrategyAndSelectedModel()
	{
		int version = ++_fetchVersion;
		// Other securities skip the fetch and reuse the models already held.
		if (_security.Market == Markets.OptionStrategy || CurOptionStrategy.LegCount == 1)
		{
			List<OptionStrategySelectModel> models = await OptionCommon.GetOptionStrategyModelsAsync(_security, CurOptionStrategy);
			if (version != _fetchVersion)
			{
				return;
			}
			SelectModelList = models;
		}
		// Runs after the await; a fetch superseded by a later call returns before reaching here.
		_optionCalculateCtl.ChangeOptionStrategy(CurOptionStrategy, SelectModelList);
	}

	public void ChangeOptionStrategy(OptionStrategy strategy)
	{
		CurOptionStrategy = strategy;
	}

	public void ChangeSelectedModelList(List<OptionStrategySelectModel> selectModelList)
	{
		SelectModelList = selectModelList;
	}

	public void CancleOrChangeSelectedMoedl()
	{
		SetStrategyAndSelectedModel();
	}

	public override void MarketChanged(string market)
	{
		// Only two-character market codes are considered.
		if (market.Length != 2)
		{
			return;
		}
		foreach (Security security in _securities)
		{
			// Matches only when the code starts at the second character of the market's enum name.
			if (security.Market.ToString().IndexOf(market) == 1)
			{
				StartDataFeed();
				break;
			}
		}
	}

	public override void StartDataFeed()
	{
		// Clears the control's cache first, so the strategy is reapplied on a fresh state.
		StopDataFeed();
		// With no models, the control is left cleared.
		if (_optionStrategy != null && _selectModels.Any())
		{
			_optionCalculateCtl.ChangeOptionStrategy(_optionStrategy, _selectModels);
		}
	}

	public override void StopDataFeed()
	{
		_optionCalculateCtl.ClearCache();
	}

	public override void Dispose()
	{
		base.Dispose();
		_optionCalculateCtl.ClearCache();
	}
}
