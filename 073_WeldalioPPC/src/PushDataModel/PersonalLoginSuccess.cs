namespace Weldalio.PPC.PushDataModel
{
    /// <summary>
    /// Published when the personalized channel has logged in (its subscribers
    /// rebuild their push subscriptions when LoginSuccess is set).
    /// </summary>
    public class PersonalLoginSuccess
    {
        public bool LoginSuccess { get; set; }
    }
}
