/*
 * Keeps per-account column-layout schemes, grouping block ids by the text before their first
 * underscore so that each group lives in one JSON file under the account's PositionBlock folder.
 * GetUserPath turns an id into that file path, and GetUserScheme loads the file once into a
 * dictionary keyed by the path, so every later read or edit works on the same cached object.
 * Editing methods change that cached object and then call SaveScheme, which clears RelatedObj
 * links and writes the whole group back to disk. Calls about system defaults or block-to-scheme
 * assignment are passed straight to list_head_scheme_manager.instance.
 */
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk
{
    public class CloundUpdateSchemeChangedArgs : EventArgs
    {
        /// <summary>
        /// Public field holding the version number passed with the event.
        /// </summary>
        public long Version;
    }

    /// <summary>
    /// SchemeManager 增加用户概念
    /// </summary>
    public class BlockSameHeaderManager
    {
        /// <summary>
        /// The one shared instance, so the cache below lasts as long as the process does.
        /// </summary>
        public static BlockSameHeaderManager Instance { get; } = new BlockSameHeaderManager();

        /// <summary>
        /// Keyed by full file path rather than by id. Values are handed out by reference, so any
        /// change a caller makes to a returned SchemeDataDto ends up in the file the next time
        /// SaveScheme runs for that group.
        /// </summary>
        private Dictionary<string, Weldalio.UGC.Service.SchemeDataDto> LayoutScheme { get; } = new Dictionary<string, Weldalio.UGC.Service.SchemeDataDto>();

        public Weldalio.UGC.Service.SchemeDataDto GetUserScheme(string uniqueId)
        {
            // Only the text before the first underscore names the file, so every id sharing that
            // prefix shares one SchemeDataDto and one file; "12_a" and "12_b" both map to "12". A
            // leading underscore gives an empty prefix and an empty, uncached result.
            string uid = uniqueId.Split('_').FirstOrDefault();
            if (string.IsNullOrEmpty(uid))
            {
                Core.Protocols.Logger.Error($"GetUserScheme error! Invalid uniqueId", true);
                return new UGC.Service.SchemeDataDto();
            }

            Weldalio.UGC.Service.SchemeDataDto schemeDataDto;
            string cacheKey = GetUserPath(uniqueId);
            if (!LayoutScheme.TryGetValue(cacheKey, out schemeDataDto))
            {
                bool result;
                // A file that is missing or fails to read yields a new empty SchemeDataDto, and
                // that empty object is cached too, so the file is not read again for this path.
                schemeDataDto = JsonHelper.ReadJsonFileData<Weldalio.UGC.Service.SchemeDataDto>(cacheKey, out result, false);
                if (!result)
                {
                    schemeDataDto = new Weldalio.UGC.Service.SchemeDataDto();
                }
                LayoutScheme[cacheKey] = schemeDataDto;
            }

            return schemeDataDto;
        }

        public static string GetUserPath(string uniqueId)
        {
            // Empty entries are dropped here, unlike the split in GetUserScheme, so "__12_x"
            // becomes "12". Only an empty id or one made only of underscores reaches the
            // exception.
            string[] parts = uniqueId.Split(new[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 1)
            {
                throw new ArgumentException("invalid uniqueId");
            }

            string value = parts[0];
            string account = NewProtocol.CurrentToken.Info.Account;
            // The path is built per call from the current account, and the cache above is keyed by
            // this path, so each account keeps its own cached layouts.
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\" + account + "\\PositionBlock\\" + value + "\\" + value + ".json");
        }

        public void DelHeaderScheme(string name)
        {
            Weldalio.UGC.Service.SchemeDataDto userScheme = GetUserScheme(name);
            // The match is on Name, while the group file is still chosen by the id prefix of the
            // same string. The file is written whether or not a match was found.
            Weldalio.Table.BaseModel.SchemeDto schemeDto = userScheme.Schemes.Find(delegate (Weldalio.Table.BaseModel.SchemeDto item)
            {
                return item.Name == name;
            });
            userScheme.Schemes.Remove(schemeDto);
            SaveScheme(name);
        }

        /// <summary>
        /// Matches on ID, so a scheme that already exists is replaced in its current list position.
        /// This method only changes the cached object and writes nothing to disk, and it returns
        /// true in every case.
        /// </summary>
        public bool AddOrUpdateScheme(Weldalio.Table.BaseModel.SchemeDto models, GridBoardTypes boardTypeKey)
        {
            Weldalio.UGC.Service.SchemeDataDto userScheme = GetUserScheme(models.ID);
            int num = userScheme.Schemes.FindIndex(delegate (Weldalio.Table.BaseModel.SchemeDto item)
            {
                return item.ID == models.ID;
            });
            if (num == -1)
            {
                userScheme.Schemes.Add(models);
            }
            else
            {
                userScheme.Schemes[num] = models;
            }

            return true;
        }

        public static void SetDefaultBlockItems(int id, List<IDDtos> def)
        {
            list_head_scheme_manager.instance.SetDefaultBlockItems(id, def);
        }

        public bool IsContains(string id)
        {
            // May read the group's file from disk if this is the first access to it.
            return GetUserScheme(id).Schemes.Any((Weldalio.Table.BaseModel.SchemeDto s) => s.ID == id);
        }


        public List<Weldalio.Table.BaseModel.IDDtos> GetItemsDefs(string uniqueId)
        {
            // Takes the first scheme whose ID equals the whole uniqueId, not just its prefix. If
            // none is found, the empty list at the end is returned.
            List<Weldalio.Table.BaseModel.IDDtos> list = GetUserScheme(uniqueId).Schemes.FirstOrDefault((Weldalio.Table.BaseModel.SchemeDto it) => it.ID.Equals(uniqueId))?.IDDtos;
            if (list != null)
            {
                List<Weldalio.Table.BaseModel.IDDtos> uniqueItems = new List<Weldalio.Table.BaseModel.IDDtos>();
                if (list != null)
                {
                    foreach (Weldalio.Table.BaseModel.IDDtos item in list)
                    {
                        // IndexOf uses the IDDtos equality, and uniqueItems holds copies, so duplicate
                        // detection depends on how IDDtos defines Equals.
                        if (uniqueItems.IndexOf(item) < 0)
                        {
                            // RelatedObj is cleared on the cached item itself before it is copied,
                            // so the stored scheme loses the link as well. For [A, B, A], the
                            // result is copies of A and B, and "重复ID" is logged once.
                            item.RelatedObj = null;
                            uniqueItems.Add(item.Copy());
                        }
                        else
                        {
                            Core.Protocols.Logger.Info("重复ID", true);
                        }
                    }

                    return uniqueItems;
                }
            }

            return new List<Weldalio.Table.BaseModel.IDDtos>();
        }

        public List<Weldalio.Table.BaseModel.IDDtos> GetItemsDefs(GridIdentity type)
        {
            // Self-stock boards look up their own head-group id, while every other board type
            // looks up its enum name as the id. An empty result for either falls back to the
            // system defaults for default_type.
            List<IDDtos> defs = (type.BoardType == GridBoardTypes.selfstock_type) ? GetItemsDefs(type.HeadGroupUniqueID) : GetItemsDefs(type.BoardType.ToString());
            if (defs != null && defs.Any())
            {
                return defs;
            }

            return GetItemsSystemDefs(GridBoardTypes.default_type);
        }

        public static List<IDDtos> GetItemsSystemDefs(GridBoardTypes type)
        {
            return list_head_scheme_manager.instance.GetItemsSystemDefs(type);
        }

        public static List<Weldalio.Table.BaseModel.IDDtos> GetItemsDefs(GridBoardTypes type, GridBoardTypes un_selecttype)
        {
            return list_head_scheme_manager.instance.GetItemsDefs(type, un_selecttype);
        }

        public Weldalio.Table.BaseModel.SchemeDto GetUserSchemeById(string schemeId)
        {
            Weldalio.UGC.Service.SchemeDataDto userScheme = GetUserScheme(schemeId);
            return userScheme.Schemes.FirstOrDefault((Weldalio.Table.BaseModel.SchemeDto item) => item.ID == schemeId);
        }

        public List<Weldalio.Table.BaseModel.IDDtos> GetUserOrSystemSchemeById(string uniqueid)
        {
            if (GetUserSchemeById(uniqueid) is Weldalio.Table.BaseModel.SchemeDto userSchemeById && userSchemeById.IDDtos != null && userSchemeById.IDDtos.Any())
            {
                // The columns are copied before EnsureSortColumn is called, so whatever it does to
                // the list does not reach the cached scheme.
                var list = (from id in userSchemeById.IDDtos
                            select id.Copy()).ToList();

                list_head_scheme_manager.EnsureSortColumn(list, uniqueid);
                return list;
            }

            // The fallback is always the self-stock system set, whatever board the id belongs to.
            return list_head_scheme_manager.instance.GetSystemItemsDefs(GridBoardTypes.selfstock_type);
        }

        public void SetBlockItems(TableGridIdentity identity, List<Weldalio.Table.BaseModel.IDDtos> defs)
        {
            List<Weldalio.Table.BaseModel.IDDtos> list = new List<Weldalio.Table.BaseModel.IDDtos>();
            // Null entries are skipped, and each kept column is stored as a copy without
            // RelatedObj, so the caller's objects stay separate from the cache.
            foreach (Weldalio.Table.BaseModel.IDDtos item in defs)
            {
                if (item != null)
                {
                    Weldalio.Table.BaseModel.IDDtos idDtos = item.Copy();
                    idDtos.RelatedObj = null;
                    list.Add(idDtos);
                }
            }

            Weldalio.UGC.Service.SchemeDataDto userScheme = GetUserScheme(identity.HeadGroupUniqueID);
            Weldalio.Table.BaseModel.SchemeDto schemeDto = userScheme.Schemes.FirstOrDefault((Weldalio.Table.BaseModel.SchemeDto it) => it.ID == identity.HeadGroupUniqueID);
            // An existing scheme with this head-group id keeps its Name and only has its columns
            // replaced. Otherwise a new scheme is added that is named after the board type.
            if (schemeDto != null)
            {
                schemeDto.IDDtos = list;
            }
            else
            {
                userScheme.Schemes.Add(new Weldalio.Table.BaseModel.SchemeDto
                {
                    ID = identity.HeadGroupUniqueID,
                    IDDtos = list,
                    Name = identity.BoardTypeName
                });
            }

            SaveScheme(identity.HeadGroupUniqueID);
        }


        public static void SetBlockSchemeId(int blockId, string schemeId, bool UpCloud = true)
        {
            list_head_scheme_manager.instance.SetBlockSchemeId(blockId, schemeId, UpCloud);
        }


        public bool RemoveScheme(string schemeId)
        {
            // Removes every scheme with this ID, not just the first one. When none match, the
            // error is logged and false is returned without writing the file.
            if (GetUserScheme(schemeId).Schemes.RemoveAll((Weldalio.Table.BaseModel.SchemeDto scheme) => scheme.ID == schemeId) <= 0)
            {
                Core.Protocols.Logger.Error("RemoveScheme unexisted " + schemeId, true);
                return false;
            }

            SaveScheme(schemeId);
            return true;
        }

        public bool SaveScheme(string uniqueId)
        {
            string userPath = GetUserPath(uniqueId);
            Weldalio.UGC.Service.SchemeDataDto userScheme = GetUserScheme(uniqueId);
            // Every scheme in the group file is cleared of RelatedObj, not just the one that was
            // edited, so that no live object links get serialized.
            foreach (Weldalio.Table.BaseModel.SchemeDto scheme in userScheme.Schemes)
            {
                scheme.IDDtos?.ForEach(delegate (Weldalio.Table.BaseModel.IDDtos it)
                {
                    if (it.RelatedObj != null)
                    {
                        it.RelatedObj = null;
                    }
                });
            }

            // The account and group folders are created the first time a group is saved.
            string directoryName = System.IO.Path.GetDirectoryName(userPath);
            if (!System.IO.Directory.Exists(directoryName))
            {
                System.IO.Directory.CreateDirectory(directoryName);
            }

            // Returns true after writing. Any exception thrown while creating the folder or
            // writing the file is passed on to the caller rather than turned into false.
            JsonHelper.SaveJsonFile(userScheme, userPath);
            return true;
        }
    }
}
