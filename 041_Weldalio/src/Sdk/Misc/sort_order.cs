// sort_order is the old SDK's name of Weldalio.Core's SortOrder (the same orders; its callers use its other member names).
global using sort_order = Weldalio.Core.SortOrder;

namespace Weldalio.Sdk.Misc
{
    public sealed class sort_order_converter
    {
        public static string to_string(sort_order order)
        { 
            // Any value other than ascending maps to "D".
            if(order == sort_order.ascending) 
            { 
                return "A"; 
            }
            else 
            { 
                    return "D"; 
            }
        }
    }

    public class sort_args
    {
        /// <summary>
        /// The third parameter is passed on as count, even though it is named end.
        /// </summary>
        public static sort_args<T> make_sort_args<T>(int begin, int end, sort_order order, T sort_by)
        {
            return new sort_args<T>(begin, end, order, sort_by);
        }
    }

    public class sort_args<T>: IVerifyable
    {
        public int begin;
        public int count;
        public sort_order order;
        public T sort_by;
        
        public sort_args(int begin, int count, sort_order order, T sort_by)
        {
            this.begin = begin;
            this.count = count;
            this.order = order;
            this.sort_by = sort_by;
        }
        /// <summary>
        /// 参数是否有效
        /// </summary>
        public bool IsBad
        {
            get
            {
                if (this.count < 0)
                {
                    return true;
                }

                if (this.begin < 0)
                {
                    return true;
                }

                if (this.sort_by == null)
                {
                    return true;
                }
                else
                {
                    if (this.sort_by is Weldalio.Sdk.IVerifyable)
                    {
                        if ((this.sort_by as Weldalio.Sdk.IVerifyable).IsBad == true)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }
    }
}
