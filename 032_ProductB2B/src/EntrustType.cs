/*
 * Two entrust states: NONE has the value 0 and ONLY_CAN_REPEAL has 1.
 */
namespace Product.B2B
{

    public enum EntrustType
    {
        NONE,


        ONLY_CAN_REPEAL,

    }

}
