/*
 * Copies a typed list, in order, into a new List<object> and leaves the source list unchanged.
 */
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle;

public class GenericConverter<T>
{
    public static List<object> ConvertToListOfObjects(
        List<T> list)
    {
        List<object> listOfObjects =
            new List<object>();

        foreach (var item in list)
        {
            listOfObjects.Add(item);
        }
        return listOfObjects;
    }
}
