namespace Weldalio.Bratenor
{
    public enum BratenorBurying
    {
        /// <summary>
        /// BuryingType maps each member to its log string, so a new member must also be added to
        /// that map.
        /// </summary>
        action,
        status,
        show,
        dis,
        /// <summary>
        /// No event: BratenorControl's switches send nothing for it, so BuryingType never sees it.
        /// </summary>
        None,
        // The name the SDK enum gives action (ScalableDockPanel's menu logging).
        Click = action,
        // The update check's name for the click on its manual check.
        BdMp = action,
        // The system settings' name for the page view of a tab (a show), and the keyboard
        // assistant's for its add-to-favourites click (an action).
        PAGE = show,
        Async = action,
        // The name of a control's event (a click, or a setting's box reported as ticked).
        Control = action,
        // The settings report's name for each setting sent with its current value (a status).
        AttachParams = status,
        // The header-setting menu's name for its add-securities click (an action).
        DoubleClickMinimize = action,
        // The buy/sell mark menu items' name for their report (a show).
        Displayed = show,
        // The futures news list's name for the click on an item (an action).
        CLICK = action,
        // The formula editor's name for its save-button click report (an action).
        Normal = action,
        // 016's chart settings panel: NONE is None; BlackList (the sub-chart flip's report).
        NONE = None,
        BlackList = None + 1
    }

    public enum BratenorUserInput
    {
        click,
        d_click,
        c_roll,
        hover,
        /// <summary>
        /// MouseInput writes 0 for none; the roll members are used only for the wheel slot.
        /// </summary>
        none,
        up_roll,
        down_roll
    }

}
