/*
 * Keeps Pine scripts as JSON files in two sets: system scripts under the application's modules
 * folder and user scripts under the current user's directory. Each set is loaded lazily into a
 * cached list on first use. Lookups search the user set first, then the system set. Only user
 * scripts can be changed: CreateScript adds an in-memory entry, UpdateScript validates new source,
 * writes the JSON file into the folder chosen by the script's Type and raises ScriptChanged, and
 * DeleteScript removes the entry and its file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Weldalio.Context;
using Weldalio.Indicator;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    public class PineScriptManagerImpl : Singleton<PineScriptManagerImpl>, IPineScriptManager
    {
        /// <summary>
        /// Stays null until first read. GetWeldalioScripts then fills it and keeps it for the life
        /// of the instance, so files added to disk later are not seen.
        /// </summary>
        private List<WeldalioPineScript> _weldalioSystemScripts;
        private List<WeldalioPineScript> _weldalioUserScripts;

        public event EventHandler<PineScriptChangedEventArgs> ScriptChanged;
        public void NotifyInstallChanged()
        {
            // Raised with no script and the single change name "Install", so listeners must handle
            // a null script.
            ScriptChanged?.Invoke(this, new PineScriptChangedEventArgs(PineScriptChangeType.Updated, null, new List<string>() { "Install" }));
        }

        public IPineScript CreateScript(IPineScriptParam param)
        {
            // The new script gets only a fresh GUID; param is not read. Nothing is written or
            // announced until UpdateScript saves the script.
            var item = new WeldalioPineScript
            {
                ID = Guid.NewGuid().ToString(),
            };
            WeldalioUserScripts.Add(item);
            return item;
        }

        public bool DeleteScript(string scriptID)
        {
            // Only user scripts are searched, so passing a system script's ID returns false.
            var script = WeldalioUserScripts.FirstOrDefault(item => item.ID == scriptID);
            if (script != null)
            {
                WeldalioUserScripts.Remove(script);
                // Listeners are notified before the script's file is deleted.
                ScriptChanged?.Invoke(this, new PineScriptChangedEventArgs(PineScriptChangeType.Deleted, script, new List<string>()));
                WeldalioFileHelper.Delete(GetScriptPath(script));
                return true;
            }
            return false;
        }

        public IReadOnlyList<IPineScript> GetAllScripts()
        {
            var list = new List<IPineScript>();
            // System scripts come first in the result, and an ID present in both sets appears
            // twice.
            list.AddRange(WeldalioSystemScripts);
            list.AddRange(WeldalioUserScripts);
            return list.ToList();
        }

        public IPineScript GetScriptByID(string scriptID)
        {
            // A user script takes precedence over a system script with the same ID.
            var userScript = WeldalioUserScripts.FirstOrDefault(item => item.ID == scriptID) as IPineScript;
            if (userScript != null) return userScript;
            return WeldalioSystemScripts.FirstOrDefault(item => item.ID == scriptID) as IPineScript;
        }

        public IPineScript GetDefaultScript()
        {
            // Returns the first system script, in loading order, whose Type is "PineScript", or
            // null if there is none.
            return WeldalioSystemScripts.FirstOrDefault(e => e.Type == "PineScript");
        }

        /// <summary>
        /// The script open in the strategy editor (CurrentStrategyContext), else the default script.
        /// </summary>
        public IPineScript GetCurrentPineScript()
        {
            return GetScriptByID(CurrentStrategyContext.CurrentStrategyId) ?? GetDefaultScript();
        }

        public IPineScript GetScriptByName(string packName)
        {
            var userScript = WeldalioUserScripts.FirstOrDefault(item => item.Name == packName) as IPineScript;
            if (userScript != null) return userScript;
            return WeldalioSystemScripts.FirstOrDefault(item => item.Name == packName) as IPineScript;
        }

        public bool UpdateScript(string scriptID, IPineScriptParam param)
        {
            // Only the user list is searched, so system scripts cannot be updated this way.
            var script = WeldalioUserScripts.FirstOrDefault(item => item.ID == scriptID);
            if (script != null && script.Owner != "system")
            {
                var changedArgs = new List<string>();
                // Parsing runs only when the source text differs. On a parse error the method
                // returns false and the new source is not stored, saved or announced.
                if (param.PineScriptObject != script.ScriptSourceCode)
                {
                    changedArgs.Add("SourceCode");
                    try
                    {
                        // Parse throws on invalid source. Title and the overlay flag come from the
                        // parsed result: Overlay true gives Model "overlay", and false gives an
                        // empty string.
                        var singleScript = PineScript.Parse(param.PineScriptObject);
                        script.ScriptSourceCode = param.PineScriptObject;
                        script.Title = singleScript.Title;
                        script.Model = singleScript.Overlay ? "overlay" : "";
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                if (script.Name != param.Name)
                {
                    changedArgs.Add("Name");
                    script.Name = param.Name;
                }

                if (script.Description != param.Description)
                {
                    changedArgs.Add("Description");
                    script.Description = param.Description;
                }
                // The file path depends only on Type and ID, so it is captured here, before Type
                // can change below.
                var oldPath = GetScriptPath(script);
                if (script.Type != param.Type)
                {
                    changedArgs.Add("Type");
                    script.Type = param.Type;
                }
                // When no field differs, no file is written and no event is raised, but the call
                // still returns true.
                if (changedArgs.Any())
                {
                    var options = new System.Text.Json.JsonSerializerOptions
                    {
                        Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                        WriteIndented = true,
                    };

                    var jsonString = System.Text.Json.JsonSerializer.Serialize(script, options);
                    // If Type changed in this call, the file is written under the new Type's
                    // folder and the copy in the old folder is removed.
                    var newPath = GetScriptPath(script);
                    // The new file is written before the old one is removed, so a failed write
                    // leaves the old file in place. In that case the method returns false without
                    // raising ScriptChanged.
                    if (!WeldalioFileHelper.WriteAllText(newPath, jsonString))
                        return false;
                    if (oldPath != newPath)
                    {
                        WeldalioFileHelper.Delete(oldPath);
                    }
                    ScriptChanged?.Invoke(this, new PineScriptChangedEventArgs(PineScriptChangeType.Updated, script, changedArgs));
                }
                return true;
            }
            return false;
        }

        private List<WeldalioPineScript> WeldalioSystemScripts => GetWeldalioScripts(true);
        private List<WeldalioPineScript> WeldalioUserScripts => GetWeldalioScripts(false);
        
        /// <summary>
        /// Returns the live cached list, not a copy, so callers that modify it change the cache. On
        /// the first call for each set, that set's three folders are created if missing and then
        /// loaded once.
        /// </summary>
        public List<WeldalioPineScript> GetWeldalioScripts(bool isSystem)
        {
            if (isSystem)
            {
                if (_weldalioSystemScripts == null)
                {
                    _weldalioSystemScripts = new List<WeldalioPineScript>();
                    var listPath = GetSystemPath();
                    foreach (var item in listPath)
                    {
                        if (!System.IO.Directory.Exists(item))
                        {
                            System.IO.Directory.CreateDirectory(item);
                        }
                    }
                    LoadScriptsFromPath(_weldalioSystemScripts, listPath, "system");
                }
                return _weldalioSystemScripts;
            }
            if (_weldalioUserScripts == null)
            {
                _weldalioUserScripts = new List<WeldalioPineScript>();
                var listPath = GePineScriptRootPath();
                foreach (var item in listPath)
                {
                    if (!System.IO.Directory.Exists(item))
                    {
                        System.IO.Directory.CreateDirectory(item);
                    }
                }
                LoadScriptsFromPath(_weldalioUserScripts, listPath, "user");
            }
            return _weldalioUserScripts;
        }

        /// <summary>
        /// Folders are read in list order, and files within each folder by file name. Only .json
        /// files are read, and files that deserialize to null are skipped. Every loaded script gets
        /// the given owner, and when IDs repeat, the first one loaded is kept.
        /// </summary>
        private void LoadScriptsFromPath(List<WeldalioPineScript> list, List<string> listPath, string owner)
        {
            foreach (var path in listPath)
            {
                if (!System.IO.Directory.Exists(path))
                {
                    // This return ends the whole load and skips any later folders. Both callers
                    // create every folder beforehand.
                    return;
                }
                foreach (var item in System.IO.Directory.GetFiles(path).OrderBy(f => System.IO.Path.GetFileName(f)).ToList())
                {
                    if (System.IO.Path.GetExtension(item) != ".json") continue;
                    var content = WeldalioFileHelper.ReadFile(item);
                    var pineScript = JsonHelper.DeserializeObjectByString<WeldalioPineScript>(content);
                    if (pineScript != null)
                    {
                        pineScript.Owner = owner;
                        if (!list.Any(s => s.ID == pineScript.ID))
                        {
                            list.Add(pineScript);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The index order matters: GetScriptPath uses 0 for Strategy, 1 for Pattern and 2 for
        /// PineScript.
        /// </summary>
        private static List<string> GePineScriptRootPath()
        {
            return new List<string>()
            {
                System.IO.Path.Combine(WeldalioContextHelper.UserInfo.UserDirectory, "function" ,"CustomIndicator", "Strategy"),
                System.IO.Path.Combine(WeldalioContextHelper.UserInfo.UserDirectory, "function" , "CustomIndicator", "Pattern"),
                System.IO.Path.Combine(WeldalioContextHelper.UserInfo.UserDirectory, "function" , "CustomIndicator", "PineScript")
            };
        }

        private static List<string> GetSystemPath()
        {
            return new List<string>()
            {
                System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "modules", "function", "Strategy"),
                System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "modules", "function", "Pattern"),
                System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "modules", "function" , "PineScript")
            };
        }

        /// <summary>
        /// Maps Type to one of the three user folders. For example, Type "Indicator" with ID "abc"
        /// gives ...\CustomIndicator\PineScript\abc.json. An unrecognised or null Type falls back
        /// to the Strategy folder.
        /// </summary>
        private static string GetScriptPath(IPineScript script)
        {
            if (script.Type == "Strategy")
            {
                return GePineScriptRootPath()[0] + "\\" + script.ID + ".json";
            }
            if (script.Type == "Pattern")
            {
                return GePineScriptRootPath()[1] + "\\" + script.ID + ".json";
            }
            if (script.Type == "PineScript" || script.Type == "Indicator")
            {
                return GePineScriptRootPath()[2] + "\\" + script.ID + ".json";
            }
            return GePineScriptRootPath()[0] + "\\" + script.ID + ".json";
        }
    }
}
