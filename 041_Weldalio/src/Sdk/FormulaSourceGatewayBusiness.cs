/*
 * Answers formula-source gateway queries: the body is deserialized into a FormulaSourceModel,
 * validated, and dispatched to a query-all or query-one handler that asks the located
 * IFormulaSourceService and serializes its result. Every failure becomes a bad response with
 * status code 1 and a fixed message, while successes carry status code 0 and the service result as
 * content.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Context;

namespace Weldalio.Sdk;

public sealed class FormulaSourceGatewayBusiness : GatewayBusindessBase
{
    public override Task<string> DealQueryMessage(int nClientId, GatewayMessage msg)
    {
        FormulaSourceModel? model;
        try
        {
            model = msg.DeserializeTo<FormulaSourceModel>(JsonOptions);
        }
        catch (Exception)
        {
            // A body that cannot be deserialized gets the same generic message as other internal
            // failures, so the caller cannot tell parse errors apart from service errors.
            return Task.FromResult(ResponseGatewayMessage.BadResponse(
                msg.Cmd,
                msg.ContextId,
                "formula source internal error",
                statusCode: 1));
        }

        if (model == null || !model.OperationType.HasValue)
        {
            return Task.FromResult(ResponseGatewayMessage.BadResponse(
                msg.Cmd,
                msg.ContextId,
                "formula source internal error",
                statusCode: 1));
        }

        // Only formula type 0 is accepted, the same single type IndicatorFormulaSourceService
        // treats as valid; a missing type is rejected the same way.
        if (!model.FormulaType.HasValue || model.FormulaType.Value != 0)
        {
            return Task.FromResult(ResponseGatewayMessage.BadResponse(
                msg.Cmd,
                msg.ContextId,
                "invalid formula type",
                statusCode: 1));
        }

        // The handlers are not async, so exceptions from the service are thrown synchronously
        // inside this try and become responses here rather than faulted tasks.
        try
        {
            switch (model.OperationType.Value)
            {
                case FormulaOperationType.QueryAll:
                    return HandleQueryAll(msg, model);
                case FormulaOperationType.QueryOne:
                    return HandleQueryOne(msg, model);
                default:
                    return Task.FromResult(ResponseGatewayMessage.BadResponse(
                        msg.Cmd,
                        msg.ContextId,
                        "formula source internal error",
                        statusCode: 1));
            }
        }
        catch (FormulaDefinitionInvalidException)
        {
            // An indicator whose stored definition fails validation gets its own message; any
            // other exception, such as the service's argument checks, falls to the generic message
            // below.
            return Task.FromResult(ResponseGatewayMessage.BadResponse(
                msg.Cmd,
                msg.ContextId,
                "formula definition is invalid",
                statusCode: 1));
        }
        catch (Exception)
        {
            return Task.FromResult(ResponseGatewayMessage.BadResponse(
                msg.Cmd,
                msg.ContextId,
                "formula source internal error",
                statusCode: 1));
        }
    }

    private Task<string> HandleQueryAll(GatewayMessage msg, FormulaSourceModel model)
    {
        var service = ContextServiceLocator.Get<IFormulaSourceService>();
        // The null-forgiving access relies on DealQueryMessage having already rejected a missing
        // formula type.
        var items = service.QueryAll(model.FormulaType!.Value);
        var content = new QueryAllFormulaContent
        {
            FormulaType = model.FormulaType!.Value,
            Items = items
        };

        return Task.FromResult(CreateSuccessResponse(msg, content));
    }

    private Task<string> HandleQueryOne(GatewayMessage msg, FormulaSourceModel model)
    {
        // Blank codes are rejected here with a specific message, before the service would throw
        // and yield only the generic error.
        if (string.IsNullOrWhiteSpace(model.FormulaCode))
        {
            return Task.FromResult(ResponseGatewayMessage.BadResponse(
                msg.Cmd,
                msg.ContextId,
                "formula code is missing",
                statusCode: 1));
        }

        var service = ContextServiceLocator.Get<IFormulaSourceService>();
        var definition = service.QueryOne(model.FormulaType!.Value, model.FormulaCode);
        // With IndicatorFormulaSourceService, null covers both an unknown code and a denied
        // indicator, so both read as not found.
        if (definition == null)
        {
            return Task.FromResult(ResponseGatewayMessage.BadResponse(
                msg.Cmd,
                msg.ContextId,
                "formula not found",
                statusCode: 1));
        }

        return Task.FromResult(CreateSuccessResponse(msg, definition));
    }

    private string CreateSuccessResponse(GatewayMessage msg, object content)
    {
        var response = new ResponseGatewayMessage
        {
            Cmd = msg.Cmd,
            ContextId = msg.ContextId,
            StatudesCode = 0,
            Content = content
        };

        return JsonSerializer.Serialize(response, JsonOptions);
    }
}
