/*
 * Enumerates panmian_type kinds valued 1 to 4, with bad set to -1.
 */
namespace module
{
    public enum panmian_type
    {
        bad = -1,
        strength = 1, // 强弱
        invest = 2, //资金
        money_effect = 3, //效应
        offshore_funds = 4,
    }
}
