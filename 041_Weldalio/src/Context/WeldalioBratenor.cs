/*
 * Translates the app's usage-tracking calls into the Sdk's own types and hands them to
 * Sdk.WeldalioBratenor.Current. SendActionNew copies key and mouse input into Sdk objects.
 * SendAction resolves a page name and converts its device, input and report-kind enums through the
 * private switch helpers. Show reports and global-status registration pass through without
 * conversion.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Context
{
#pragma warning disable BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    /// <summary>
    /// Adapter that maps the public usage-tracking enums onto the Sdk ones and forwards every call
    /// to Sdk.WeldalioBratenor.Current.
    /// </summary>
    class WeldalioBratenor : Util.Singleton<WeldalioBratenor>, IWeldalioBratenor
#pragma warning restore BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    {
        public void SendActionNew(int id, BratenorKeyInput keyInput, BratenorMouseInput mouseInput, params string[] action_name)
        {
            Sdk.BratenorKeyInput key = new Sdk.BratenorKeyInput()
            {
                Ctrl_press = keyInput.Ctrl_press,
                Shift_press = keyInput.Shift_press,
                Alt_press = keyInput.Alt_press,
                Key_value = keyInput.Key_value,
            };
            // Each of the three mouse slots goes through TranslateUserInput. So a roll value
            // arrives as down_roll, and an unlisted value arrives as click.
            Sdk.BratenorMouseInput mouse = new Sdk.BratenorMouseInput()
            {
                Left_value = TranslateUserInput(mouseInput.Left_value),
                Roll_value = TranslateUserInput(mouseInput.Roll_value),
                Right_value = TranslateUserInput(mouseInput.Right_value)
            };
            Sdk.WeldalioBratenor.Current.SendActionNew(id, key, mouse, action_name);
        }

        public void SendAction(int id, string page, BratenorInputDevice op_type, BratenorUserInput input_type, BratenorBurying burying_type, params string[] action_name)
        {
            // A null or empty page is reported under PageNames.GlobalPage.
            string page_name = (string.IsNullOrEmpty(page) ? Misc.PageNames.GlobalPage : page);
            Sdk.BratenorInputDevice input_device = TranslateBratenorInputDevice(op_type);
            Sdk.BratenorUserInput bratenorUserInput = TranslateUserInput(input_type);
            Sdk.BratenorBurying bratenorBurying = TranslateBratenorBurying(burying_type);
            // All three enums are converted before the call, and the action names are forwarded as
            // the same params array.
            Sdk.WeldalioBratenor.Current.SendActionAnywhere(id, page_name, input_device, bratenorUserInput, bratenorBurying, action_name);
        }

        public void SendShow(int id, params string[] action_name)
        {
            Sdk.WeldalioBratenor.Current.SendShow(id, action_name);
        }

        public void RegisterGlobalStatus(Func<IEnumerator<string>> func, List<string> statusNameList)
        {
            // Each call appends a new GlobalStatus to the Sdk's shared list, so registering twice
            // adds two entries. The function is stored, not invoked here.
            Sdk.BratenorData.GetPageStatusFuncNewRules.Add(new Sdk.BratenorData.GlobalStatus()
            {
                func = func,
                statusNameList = statusNameList
            });
        }

        /// <summary>
        /// Reads and writes a static Sdk member, so the value is shared by every caller, not held
        /// by this singleton.
        /// </summary>
        public bool IsSendRightNow
        {
            get
            {
                return Sdk.WeldalioBratenor.IsSendRightNow;
            }
            set
            {
                Sdk.WeldalioBratenor.IsSendRightNow = value;
            }
        }

        private Sdk.BratenorUserInput TranslateUserInput(BratenorUserInput mouseInput)
        {
            // Each member maps to the Sdk member of the same name except roll, which becomes
            // down_roll. Any unlisted value becomes click.
            return mouseInput switch
            {
                BratenorUserInput.click => Sdk.BratenorUserInput.click,
                BratenorUserInput.d_click => Sdk.BratenorUserInput.d_click,
                BratenorUserInput.c_roll => Sdk.BratenorUserInput.c_roll,
                BratenorUserInput.down_roll => Sdk.BratenorUserInput.down_roll,
                BratenorUserInput.roll_right => Sdk.BratenorUserInput.roll_right,
                BratenorUserInput.extra => Sdk.BratenorUserInput.extra,
                BratenorUserInput.hover => Sdk.BratenorUserInput.hover,
                BratenorUserInput.none => Sdk.BratenorUserInput.none,
                BratenorUserInput.up_roll => Sdk.BratenorUserInput.up_roll,
                BratenorUserInput.roll => Sdk.BratenorUserInput.down_roll,
                _ => Sdk.BratenorUserInput.click,
            };
        }
        private Sdk.BratenorInputDevice TranslateBratenorInputDevice(BratenorInputDevice inputDevice)
        {
            // KeyBorad maps to keyborad and TouchPad maps to touch_pad, and unlisted values become
            // none.
            return inputDevice switch
            {
                BratenorInputDevice.Mouse => Sdk.BratenorInputDevice.mouse,
                BratenorInputDevice.KeyBorad => Sdk.BratenorInputDevice.keyborad,
                BratenorInputDevice.TouchPad => Sdk.BratenorInputDevice.touch_pad,
                BratenorInputDevice.None => Sdk.BratenorInputDevice.none,
                _ => Sdk.BratenorInputDevice.none,
            };
        }
        private Sdk.BratenorBurying TranslateBratenorBurying(BratenorBurying buring)
        {
            // Action, Status and Show map to their lowercase Sdk forms, and anything else is
            // reported as action.
            return buring switch
            {
                BratenorBurying.Action => Sdk.BratenorBurying.action,
                BratenorBurying.Status => Sdk.BratenorBurying.status,
                BratenorBurying.Show => Sdk.BratenorBurying.show,
                _ => Sdk.BratenorBurying.action,
            };
        }
    }
}
