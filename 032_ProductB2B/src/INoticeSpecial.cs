namespace Product.B2B
{
    public interface INoticeSpecial
    {
        void StartShowNoticeWindow();

        void ClickShowNoticeWindow();
    }
}
