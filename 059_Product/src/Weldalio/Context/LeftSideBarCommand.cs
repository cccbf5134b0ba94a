/*
 * Opens and closes left side bar panels by sending LeftSideBarChangeEventArgs through
 * LeftSideBarChangeCommand to the main window, keyed by strings such as LeftSideBar.Watch. Every
 * open first forces two personal_center settings on. Some panels need a follow-up: the AIME panel
 * receives a question through WebBrowserChangeCommand, and the Claw panel embeds or closes an
 * external window through the same command using ClawEventArgs. All of these calls read
 * Application.Current.MainWindow, which WPF only allows from the application's UI thread.
 */
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.Context
{
    internal class LeftSideBarCommand : Singleton<LeftSideBarCommand>, ILeftSideBarCommand
    {
        /// <summary>
        /// GetSupportedFunctions advertises only these three keys. The dedicated Open methods use
        /// further keys that are not in this list.
        /// </summary>
        private List<ILeftBarFunction> _functions = new List<ILeftBarFunction>
        {
            new LeftBarFunction()
            {
                Function = "LeftSideBar.Claw",
            },
             new LeftBarFunction()
            {
                Function = "LeftSideBar.AutoTask",
            },
            new LeftBarFunction()
            {
                Function="LeftSideBar.SkillHub",
            }
        };

        private bool OpenLeftBarFunction(string functionKey)
        {
            // The table and quotation side bar settings are switched on before every open,
            // whichever panel is being opened.
            personal_center.instance.SetValue("LeftSideBar/EnableTable", "true", true);
            personal_center.instance.SetValue("LeftSideBar/EnableQuotation", "true", true);
            var args = new LeftSideBarChangeEventArgs
            {
                BtnName = functionKey,
                IsOpen = true,
                UpdateSetting = true
            };

            ConsoleCommands.LeftSideBarChangeCommand.command.Execute(args, Application.Current.MainWindow);
            // Returns true once the command has been sent; nothing here checks whether the panel
            // actually opened.
            return true;
        }

        private bool CloseLeftBarFunction(string functionKey)
        {
            var args = new LeftSideBarChangeEventArgs
            {
                BtnName = functionKey,
                IsOpen = false,
                UpdateSetting = true
            };
            ConsoleCommands.LeftSideBarChangeCommand.command.Execute(args, Application.Current.MainWindow);
            return true;
        }

        public IEnumerable<ILeftBarFunction> GetSupportedFunctions()
        {
            // Returns the internal list itself, not a copy.
            return _functions;
        }

        private static void InputAimeQuestion(string aimeQuestion)
        {
            var args = new WebBrowserChangeEventArgs
            {
                AimeQuestion = aimeQuestion,
            };
            ConsoleCommands.WebBrowserChangeCommand.command.Execute(args, Application.Current.MainWindow);
        }

        public bool OpenAimeWithQuestion(string aimeQuestion)
        {
            // The question is sent only after the AIME panel open command has been issued.
            if (OpenLeftBarFunction("LeftSideBar.AIME"))
            {
                InputAimeQuestion(aimeQuestion);
                return true;
            }
            return false;
        }

        public bool OpenAppletBar()
        {
            return OpenLeftBarFunction("LeftSideBar.MiniApp");
        }

        public bool OpenDecision()
        {
            return OpenLeftBarFunction("LeftSideBar.Decision");
        }

        public bool OpenDiagnosisStock()
        {
            return OpenLeftBarFunction("LeftSideBar.Diagnosis");
        }

        public bool OpenDiscussion()
        {
            return OpenLeftBarFunction("LeftSideBar.Lgt");
        }

        public bool OpenLeftSideBar(ILeftBarFunction func)
        {
            return OpenLeftBarFunction(func.Function);
        }

        public bool OpenNewsFlash()
        {
            return OpenLeftBarFunction("LeftSideBar.NewxBox");
        }

        public bool OpenWatchingMarket()
        {
            return OpenLeftBarFunction("LeftSideBar.Watch");
        }

        public bool EmbedClawClient(nint childHwnd)
        {
            if (OpenLeftBarFunction("LeftSideBar.Claw"))
            {
                // The external window handle is handed over only after the Claw panel open command
                // has been issued. The target window name is fixed to Chat.
                ClawOperation(ClawEventArgs.ClawActionType.Embed, childHwnd, "Chat");
                return true;
            }

            return false;
        }

        public bool CloseClawClient()
        {
            // Sends a Close action with a zero handle and leaves the side bar panel state
            // untouched.
            ClawOperation(ClawEventArgs.ClawActionType.Close, IntPtr.Zero, "Chat");
            return true;
        }

        public bool DetachClawClient()
        {
            // hide the claw client and not close it.

            CloseLeftBarFunction("LeftSideBar.Claw");
            return true;
        }

        private void ClawOperation(ClawEventArgs.ClawActionType type, IntPtr childHwnd, string windowName)
        {
            var args = new ClawEventArgs()
            {
                Type = type,
                ChildHwnd = childHwnd,
                WindowName = windowName
            };
            // Claw actions travel on WebBrowserChangeCommand, the same command that carries AIME
            // questions.
            ConsoleCommands.WebBrowserChangeCommand.command.Execute(args, Application.Current.MainWindow);
        }
    }
}
