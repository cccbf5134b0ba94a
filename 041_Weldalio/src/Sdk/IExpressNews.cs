/*
 * Raises HaveLatestNews with a flag telling whether newer news exists.
 */
using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 有没有最新新闻
    /// </summary>
    public interface IExpressNews
    {
        event Action<bool> HaveLatestNews;
    }
}
