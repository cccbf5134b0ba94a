/*
 * Plain holder pairing an exception with a subname and extra text; it has no logic, and each
 * property starts as null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
namespace Weldalio.Util;

public class ExceptionInfomation
{
    public Exception Exception
    {
        get;
        set;
    }

    public string Subname
    {
        get;
        set;
    }

    public string AuxiliaryInfo
    {
        get;
        set;
    }
}
