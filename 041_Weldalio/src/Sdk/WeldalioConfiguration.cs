/*
 * Answers configuration requests that arrive through the gateway. DealQueryMessage reads each
 * message into a WeldalioConfigurationMode and passes it to a private handler chosen by
 * ConfigType. Every handler answers with Task.FromResult, so nothing is awaited and the reply
 * string exists as soon as the handler returns. Handlers that change the UI queue that work on the
 * WPF dispatcher with BeginInvoke and report success before it runs. The add and update note
 * handlers share CreateUpdateMap to key notes by market plus code, and all note storage goes
 * through the IStockNoteService taken from ContextServiceLocator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.EventAggragetor;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Models;
using SystemConfig = Weldalio.Sdk.Config.SystemConfig;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Gateway handler for view settings, period switching and stock notes; the model classes at
    /// the end of the namespace are its JSON payloads.
    /// </summary>
    public class WeldalioConfiguration : GatewayBusindessBase
    {
        public WeldalioConfiguration()
        {
        }

        /// <summary>
        /// Entry point for every request this class handles; it returns the serialized reply string
        /// and does not throw for bad input itself, though CreateUpdateMap can throw from the note
        /// handlers.
        /// </summary>
        public override Task<string> DealQueryMessage(int nClientId, GatewayMessage msg)
        {
            var configModel = msg.DeserializeTo<WeldalioConfigurationMode>(JsonOptions);
            // A body that fails to deserialize and one with no config_type both get the same bad
            // response with status 1, so no handler ever sees a null ConfigType.
            if (configModel?.ConfigType == null)
            {
                return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "request message is bad", 1));
            }
            switch (configModel.ConfigType)
            {
                case ConfigurationType.QueryPeriod:
                    {
                        return HandleQueryPeriod(msg, configModel);
                    }
                case ConfigurationType.GoToPeriod:
                    {
                        return HandleGoToPeriod(msg, configModel);
                    }
                case ConfigurationType.SetGridLine:
                    {
                        return HandleSetGridLine(msg, configModel);
                    }
                case ConfigurationType.AddStockNote:
                    {
                        return HandleAddStockNote(msg, configModel);
                    }
                case ConfigurationType.DeleteStockNote:
                    {
                        return HandleDeleteStockNote(msg, configModel);
                    }
                case ConfigurationType.QueryStockNote:
                    {
                        return HandleQueryStockNote(msg, configModel);
                    }
                case ConfigurationType.UpdateStockNote:
                    {
                        return HandleUpdateStockNote(msg, configModel);
                    };
                // All three labels share one handler, which tells them apart again by ConfigType.
                case ConfigurationType.ForwardFuquan:
                case ConfigurationType.BackwardFuquan:
                case ConfigurationType.ExcludeFuquan:
                    {
                        return HandleChuQuan(msg, configModel);
                    }
                case ConfigurationType.XiaDanLogin:
                    {
                        return HandleCallXiaDan(msg, configModel);
                    }
            }

            // Reached only by enum values without a case above; the reply names the unknown value.
            return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, $"{configModel.ConfigType} is not exist", 1));
        }

        #region handler
        private Task<string> HandleQueryPeriod(GatewayMessage msg, WeldalioConfigurationMode toolModel)
        {
            // Only Id and Name are filled, so Stock is null in every returned entry.
            var allPeriod = Helpers.GetAllPeiods(true).Select(p => new PeriodInfo()
            {
                Id = p.Id(),
                Name = p.name
            }).ToList();
            string respStr = JsonSerializer.Serialize(new ResponseGatewayMessage()
            {
                Cmd = msg.Cmd,
                ContextId = msg.ContextId,
                Content = new WeldalioConfigurationMode()
                {
                    ConfigType = toolModel.ConfigType,
                    Data = allPeriod
                }
            }, JsonOptions);
            return Task.FromResult(respStr);
        }
        /// <summary>
        /// Switches the quotation page to a requested period and then to a requested stock; the
        /// reply is success as soon as the work is queued.
        /// </summary>
        private Task<string> HandleGoToPeriod(GatewayMessage msg, WeldalioConfigurationMode toolModel)
        {
            var periodInfo = toolModel.DeserializeTo<PeriodInfo>(JsonOptions);
            // Stock is required here even though HandleQueryPeriod never sends it back, so callers
            // must add it themselves.
            if (periodInfo?.Stock == null)
            {
                return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "request message is bad", 1));
            }
            // Runs on the UI thread later; nothing done inside can change the reply, which is
            // already built.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                var p = new Period(periodInfo.Id, periodInfo.Name);
                KeyboardElfResultCastArgs ki_x_new = new KeyboardElfResultCastArgs
                {
                    new_security = new Security(Markets.Special, p.Key)
                };
                KeyboardElfResultCastArgs ki_x_new2 = new KeyboardElfResultCastArgs
                {
                    new_security = new Security(periodInfo.Stock.Market, periodInfo.Stock.Code),
                };

                // Order matters: the page is opened on the period's security (Markets.Special with
                // the period key) before the stock's security is cast to the main window.
                ContextServiceLocator.Get<IClawEntryService>().GoToPage(PageNames.QuotationPage, ki_x_new);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(ki_x_new2, Application.Current.MainWindow);
            });
            return Task.FromResult(ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId, "success"));
        }
        private Task<string> HandleSetGridLine(GatewayMessage msg, WeldalioConfigurationMode toolModel)
        {
            // A missing body is rejected, but a body without horizontal or vertical still passes,
            // and those flags then default to false.
            var gridLineModel = toolModel.DeserializeTo<GridLineSettingModel>(JsonOptions);
            if (gridLineModel == null)
            {
                return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "request message is bad", 1));
            }
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                SystemConfig.Instance.ListOperation.DataGridLineSetting.HorizontalDataGridLine = gridLineModel.Horizontal;
                SystemConfig.Instance.ListOperation.DataGridLineSetting.VerticallDataGridLine = gridLineModel.Vertical;
                // Published after both flags are set, so subscribers read the new pair together.
                AggregatorInstance.EventAggregator.Publisher(new DataGridPlotEvent());
            });
            return Task.FromResult(ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId, "success"));
        }
        /// <summary>
        /// Returns notes as StockNoteCell entries inside a WeldalioConfigurationMode; status 0 is
        /// set up front because this handler has no failure reply.
        /// </summary>
        private Task<string> HandleQueryStockNote(GatewayMessage msg, WeldalioConfigurationMode toolModel)
        {
            ResponseGatewayMessage Response = new ResponseGatewayMessage()
            {
                Cmd = msg.Cmd,
                ContextId = msg.ContextId,
                StatudesCode = 0
            };
            var stocks = toolModel.DeserializeTo<List<StockModel>>(JsonOptions);
            var notesService = ContextServiceLocator.Get<IStockNoteService>();
            List<StockNoteCell> noteCells = new List<StockNoteCell>();
            // An empty or absent stock list means all stored notes are returned.
            if (stocks == null || stocks.Count == 0)
            {
                foreach (var note in notesService.GetStockNotes())
                {
                    var stock = Security.FromString(note.MarketCode);
                    // Notes whose MarketCode does not parse to a good Security are skipped
                    // silently.
                    if (Security.IsGood(stock))
                    {
                        StockNoteCell detail = new StockNoteCell()
                        {
                            Stock = new StockModel(stock.Market.ToString(), stock.Code.ToString()),
                            Note = note
                        };
                        noteCells.Add(detail);
                    }
                }
                Response.Content = new WeldalioConfigurationMode()
                {
                    ConfigType = toolModel.ConfigType,
                    Data = noteCells
                };
                return Task.FromResult(JsonSerializer.Serialize(Response, JsonOptions));
            }
            // With a stock list, every requested stock gets a cell in request order, whether or
            // not it has a note.
            foreach (var s in stocks)
            {
                StockNoteCell detail = new StockNoteCell()
                {
                    Stock = s
                };
                // The lookup key is the parsed market followed by the code, the same format
                // CreateUpdateMap and the delete handler build.
                var marketCode = string.Format("{0}{1}", Market.Parse(s.Market), s.Code);
                var note = notesService.GetStockNote(marketCode);
                // Stocks without a stored note keep a null Note instead of being dropped.
                if (note != null)
                {
                    detail.Note = note;
                }
                noteCells.Add(detail);
            }
            Response.Content = new WeldalioConfigurationMode()
            {
                ConfigType = toolModel.ConfigType,
                Data = noteCells
            };

            return Task.FromResult(JsonSerializer.Serialize(Response, JsonOptions));
        }

        private Task<string> HandleAddStockNote(GatewayMessage msg, WeldalioConfigurationMode toolModel)
        {
            // A null list and an empty list both give the same failure reply.
            var noteCells = toolModel.DeserializeTo<List<StockNoteCell>>(JsonOptions);
            if (noteCells == null || noteCells.Count <= 0)
            {
                return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "AddStockNote noteCells  not exist", 1));
            }

            // CreateUpdateMap throws ArgumentException on a null cell, a null note or a repeated
            // stock, so one bad cell rejects the whole batch before anything is stored.
            Dictionary<string, StockNote> noteMap = CreateUpdateMap(noteCells);

            int addCount = ContextServiceLocator.Get<IStockNoteService>().AddStockNotes(noteMap.Values.ToList());

            // Success is decided only by the count the service returns; zero added gives the
            // failure reply even when the input was valid.
            if (addCount > 0)
            {
                return Task.FromResult(ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId, String.Format("AddStockNote addCount={0}", addCount)));
            }
            return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "AddStockNote failed", 1));
        }


        private Task<string> HandleDeleteStockNote(GatewayMessage msg, WeldalioConfigurationMode toolModel)
        {
            var stocks = toolModel.DeserializeTo<List<StockModel>>(JsonOptions);
            if (stocks == null || stocks.Count <= 0)
            {
                return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "DeateStockNote stocks  not exist", 1));
            }

            // Keys use the market-plus-code format, so they must match the MarketCode that
            // CreateUpdateMap stamped when the notes were added.
            var keys = stocks.Select(s => string.Format("{0}{1}", Market.Parse(s.Market), s.Code)).ToList();
            int removeCount = ContextServiceLocator.Get<IStockNoteService>().RemoveStockNotes(keys);
            // Requesting only stocks that have no note yields removeCount 0 and the failure reply.
            if (removeCount > 0)
            {
                return Task.FromResult(ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId, String.Format("DeateStockNote removeCount={0}", removeCount)));
            }
            return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "DeateStockNote failed", 1));
        }

        private Task<string> HandleUpdateStockNote(GatewayMessage msg, WeldalioConfigurationMode toolModel)
        {
            var noteCells = toolModel.DeserializeTo<List<StockNoteCell>>(JsonOptions);
            if (noteCells == null || noteCells.Count <= 0)
            {
                return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "UpdateStockNote noteCells  not exist", 1));
            }

            // Throws on null cells, null notes or repeated stocks, as in HandleAddStockNote.
            Dictionary<string, StockNote> updateNotes = CreateUpdateMap(noteCells);

            int updateCount = 0;
            // The callback receives the service's notes for the given keys; the new field values
            // are copied onto those objects on the UI thread, not onto the request objects.
            ContextServiceLocator.Get<IStockNoteService>().UpdateStockNotes(updateNotes.Keys.ToList(), (notes) =>
            {
                // Counts only notes whose MarketCode is in the request map; the map compares
                // case-insensitively, so it matches no matter how the stored codes are cased.
                updateCount = notes.Count(n => updateNotes.ContainsKey(n.MarketCode));
                // Field copies go through the dispatcher, so they can happen after the reply below
                // has been sent.
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    foreach (var note in notes)
                    {
                        if (updateNotes.TryGetValue(note.MarketCode, out var update))
                        {
                            note.Title = update.Title;
                            note.TitleBrushkey = update.TitleBrushkey;
                            note.CodeBrushkey = update.CodeBrushkey;
                            note.TitleVisible = update.TitleVisible;
                            note.CheckNumber = update.CheckNumber;
                            note.NodeItemUpdates(update.NodeItems);
                        }
                    }
                });
            });
            // The reply depends on updateCount having been set by the callback before
            // UpdateStockNotes returns; if the callback has not run by then, the count is still 0
            // and the failure reply is sent.
            if (updateCount > 0)
            {
                return Task.FromResult(ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId, String.Format("UpdateStockNote updateCount={0}", updateCount)));
            }
            return Task.FromResult(ResponseGatewayMessage.BadResponse(msg.Cmd, msg.ContextId, "UpdateStockNote failed", 1));
        }

        private Task<string> HandleChuQuan(GatewayMessage msg, WeldalioConfigurationMode toolModel)
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                // ExcludeFuquan sets neither branch below, so it publishes RightStatus.None.
                var rightStatus = RightStatus.None;
                if (toolModel.ConfigType == ConfigurationType.ForwardFuquan)
                {
                    rightStatus = RightStatus.Forward;
                }
                else if (toolModel.ConfigType == ConfigurationType.BackwardFuquan)
                {
                    rightStatus = RightStatus.Backward;
                }
                // The RightStatus value itself is the published event.
                AggregatorInstance.EventAggregator.Publisher(rightStatus);

            });
            return Task.FromResult(ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId, "success"));

        }
        /// <summary>
        /// The request body is ignored; only the command type selects this handler, and success is
        /// replied before the queued call runs.
        /// </summary>
        private Task<string> HandleCallXiaDan(GatewayMessage msg, WeldalioConfigurationMode toolModel)
        {
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                trade_commands.instance.call_xia_dan("", "", "");
            });
            return Task.FromResult(ResponseGatewayMessage.SuccessResponse(msg.Cmd, msg.ContextId, "success"));

        }

        /// <summary>
        /// Builds the key-to-note map used by the add and update handlers, stamping each note with
        /// its key as a side effect.
        /// </summary>
        static private Dictionary<string, StockNote> CreateUpdateMap(IEnumerable<StockNoteCell> items)
        {
            if (items == null)
            {
                throw new ArgumentException("JSON中的items不能为空。", nameof(items));
            }

            // Keys compare case-insensitively, so two cells whose keys differ only by letter case,
            // such as "ab1" and "AB1", count as the same stock.
            var updates = new Dictionary<string, StockNote>(StringComparer.OrdinalIgnoreCase);
            foreach (var item in items)
            {
                if (item == null)
                {
                    throw new ArgumentException("items不能包含null。", nameof(items));
                }
                if (item.Note == null)
                {
                    throw new ArgumentException("更新项的note不能为空。", nameof(items));
                }

                // Same market-plus-code key format as the query and delete handlers.
                var key = String.Format("{0}{1}", Market.Parse(item.Stock.Market), item.Stock.Code);
                // The key is written onto the note before the duplicate check, so a note in a
                // rejected batch can already carry its new MarketCode.
                item.Note.MarketCode = key;
                // A repeated stock aborts the whole batch rather than letting the later cell win.
                if (updates.ContainsKey(key)) {
                    throw new ArgumentException("批次中存在重复股票：" + key , nameof(items));
                }
                updates.Add(key, item.Note);
            }
            return updates;
        }
        #endregion
    }

    #region model
    /// <summary>
    /// Envelope used for both requests and replies: config_type picks the handler, and data is
    /// typed as object, so each handler calls DeserializeTo on this model to read the shape it
    /// expects.
    /// </summary>
    public class WeldalioConfigurationMode : IGatewayData
    {
        [JsonPropertyName("config_type")]
        public ConfigurationType? ConfigType { get; set; }

        [JsonPropertyName("data")]
        public object? Data { get; set; }
    }

    /// <summary>
    /// Used in the period-list reply and as the go-to-period request, where stock must be present.
    /// </summary>
    public class PeriodInfo
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("stock")]
        public StockModel Stock { get; set; }
    }

    /// <summary>
    /// Both flags are copied straight into the shared grid-line settings.
    /// </summary>
    public class GridLineSettingModel
    {
        [JsonPropertyName("horizontal")]
        public bool Horizontal { get; set; }
        [JsonPropertyName("vertical")]
        public bool Vertical { get; set; }
    }

    /// <summary>
    /// Pairs a stock with its note; in query replies Note stays null for stocks that have none
    /// stored.
    /// </summary>
    public class StockNoteCell
    {
        [JsonPropertyName("stock")]
        public StockModel Stock { get; set; }
        [JsonPropertyName("Note")]
        public StockNote? Note { get; set; }
    }
    #endregion
}
