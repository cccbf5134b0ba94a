using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Weldalio.Table.BaseModel;
using Weldalio.UGC.Service;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The column schemes of the quote lists, per board type (GridBoardTypes by name): the system's
    /// columns, read from config\head_scheme.json beside the program, and the user's schemes with
    /// the one in use (SchemeDataDto), read from users\config\head_scheme.json. The favourites list
    /// (selfstock_type) shows the user's scheme in use, else the system's columns.
    /// </summary>
    public sealed class list_head_scheme_manager
    {
        public static list_head_scheme_manager instance { get; } = new list_head_scheme_manager(
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "config", "head_scheme.json"),
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "head_scheme.json"));

        private readonly Lazy<Dictionary<string, SchemeDataDto>> userSchemes;
        private readonly Lazy<Dictionary<string, List<IDDtos>>> systemDefs;

        public list_head_scheme_manager(string userPath, string systemPath)
        {
            userSchemes = new Lazy<Dictionary<string, SchemeDataDto>>(() => Read<Dictionary<string, SchemeDataDto>>(userPath));
            systemDefs = new Lazy<Dictionary<string, List<IDDtos>>>(() => Read<Dictionary<string, List<IDDtos>>>(systemPath));
        }

        /// <summary>The system's columns of a board type; null when the system file has none.</summary>
        public List<IDDtos> GetItemsSystemDefs(GridBoardTypes type)
        {
            return systemDefs.Value.TryGetValue(type.ToString(), out var defs) ? defs : null;
        }

        /// <summary>The columns the favourites list shows.</summary>
        public List<IDDtos> GetFavouriteUsedDefs()
        {
            var type = GridBoardTypes.selfstock_type;
            if (userSchemes.Value.TryGetValue(type.ToString(), out var data) && data?.Schemes != null)
            {
                var used = data.Schemes.FirstOrDefault(it => it.ID == data.UsedID);
                if (used?.IDDtos != null)
                {
                    return used.IDDtos;
                }
            }
            return GetItemsSystemDefs(type) ?? new List<IDDtos>();
        }

        private static T Read<T>(string path) where T : new()
        {
            try
            {
                if (File.Exists(path))
                {
                    return JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) ?? new T();
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("list_head_scheme_manager: " + path + " is unreadable: " + e.Message);
            }
            return new T();
        }
    }
}
