/*
 * Package outcomes; Default is zero and Fail marks a bad subscription.
 */
namespace WelmeVan
{
    enum ResultType
    {
        Default = 0,
        Error = 1,
        Empty = 2,
        Abnormal = 3,
        Sucess = 4,
        Fail = 5,
    }
}
