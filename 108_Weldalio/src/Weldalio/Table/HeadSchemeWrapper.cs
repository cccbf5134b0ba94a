/*
 * Implements IHeadSchemeInterface by forwarding column-scheme calls to the
 * list_head_scheme_manager singleton, which holds every scheme, block column set and favourite
 * that these methods read or change. Most methods pass their arguments straight through and cast
 * TableGridIdentity.BoardType to GridBoardTypes on the way. SetInUsed also reports the in-use ID
 * to NewProtocol.GroupHeader. UpdateSchemeOrder picks one of three save paths from the identity it
 * is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Table.BaseModel;
using System.Windows;

namespace Weldalio.Table
{
    public class HeadSchemeWrapper : IHeadSchemeInterface
    {
        public Action<TableGridIdentity, FrameworkElement, Block, object> ModifySchemeAction { get; set; }
        public bool AddOrUpdateScheme(SchemeDto schemeDto, TableGridIdentity type)
        {
            // The cast does no range check, so a BoardType value outside GridBoardTypes is passed
            // on unchanged.
            return list_head_scheme_manager.instance.AddOrUpdateScheme(schemeDto, (GridBoardTypes)type.BoardType);
        }
        public bool AddScheme(SchemeDto newDto, TableGridIdentity type)
        {
            return list_head_scheme_manager.instance.AddScheme(newDto, (GridBoardTypes)type.BoardType);
        }

        public List<IDDtos> GetBlockItems(int id)
        {
            return list_head_scheme_manager.instance.GetBlockItems(id);
        }

        public List<IDDtos> GetDefaultBlockItems(int id)
        {
            return list_head_scheme_manager.instance.GetDefaultBlockItems(id);
        }
        public void SetDefaultBlockItems(int id, List<IDDtos> def)
        {
            list_head_scheme_manager.instance.SetDefaultBlockItems(id, def);
        }
        /// <summary>
        /// Same lookup as GetItemsDefs(string) below; both reach the manager's GetItemsDefs by
        /// name.
        /// </summary>
        public List<IDDtos> GetItemsDefsByName(string name)
        {
            return list_head_scheme_manager.instance.GetItemsDefs(name);
        }

        public SchemeDto GetSchemeById(string id)
        {
            return list_head_scheme_manager.instance.GetSchemeById(id);
        }

        public List<IDDtos> GetSystemItemsDefs(TableGridIdentity type)
        {
            return list_head_scheme_manager.instance.GetItemsSystemDefs((GridBoardTypes)type.BoardType);
        }

        public Dictionary<string, string> GetFavoriteSchemes()
        {
            return list_head_scheme_manager.instance.favorite_schemes;
        }

        public string GetFavoriteType()
        {
            return list_head_scheme_manager.instance.favorite_type;
        }
        public bool IsSelfStockBoardType(string headGroupUniqueID)
        {
            return list_head_scheme_manager.instance.IsSelfStockBoardType(headGroupUniqueID);
        }
        public void RemoveBlockItems(int id)
        {
            list_head_scheme_manager.instance.RemoveBlockItems(id);
        }

        public void save()
        {
            list_head_scheme_manager.instance.save();
        }

        public void SetBlockItems(int id, List<IDDtos> def, TableGridIdentity identity = null)
        {
            list_head_scheme_manager.instance.SetBlockItems(id, def);
        }

        public bool SetInUsed(string type, bool flag = false)
        {
            bool ret = list_head_scheme_manager.instance.SetInUsed(type, flag);
            // GroupHeader is told the new in-use ID only when the manager accepted the change and
            // flag requested it; clearing the flag is local only.
            if (ret && flag)
            {
                NewProtocol.GroupHeader.SetInUsedId(type);
            }
            return ret;
        }

        /// <summary>
        /// Paths in order: a self-stock scheme is saved asynchronously through GroupHeader;
        /// otherwise a scheme stored under the board type name is updated and saved synchronously;
        /// otherwise a new user scheme is added. With a null identity, each lookup receives null
        /// and the last branch is skipped.
        /// </summary>
        public void UpdateSchemeOrder(TableGridIdentity currentGridBoardType, List<IDDtos> listIDDtos)
        {
            if (list_head_scheme_manager.instance.IsSelfStockBoardType(currentGridBoardType?.HeadGroupUniqueID))
            {
                var schemeToUpdate = list_head_scheme_manager.instance.GetSchemeById(currentGridBoardType?.HeadGroupUniqueID);
                if (schemeToUpdate != null)
                {
                    // A default scheme takes the new column list, is saved through
                    // GroupHeader.AddScheme and then marked non-default, so the identity is
                    // repointed to the resulting ID.
                    if (schemeToUpdate.IsDefault)
                    {
                        // The method returns before this task runs, so callers may still see the
                        // old HeadGroupUniqueID and columns until the task reaches its
                        // assignments.
                        Task.Run(async () =>
                        {
                            var oldID = list_head_scheme_manager.instance.favorite_type;
                            // Read before AddScheme, so that when the favourite was this scheme,
                            // the in-use marker is moved to the ID the scheme holds afterwards.
                            var isNeedReset = oldID == schemeToUpdate.ID;
                            // ToList gives the scheme its own list, so later changes to the
                            // caller's list do not reach it.
                            schemeToUpdate.IDDtos = listIDDtos.ToList();
                            await NewProtocol.GroupHeader.AddScheme(schemeToUpdate);
                            schemeToUpdate.IsDefault = false;
                            currentGridBoardType.HeadGroupUniqueID = schemeToUpdate.ID;
                            if (isNeedReset)
                            {
                                list_head_scheme_manager.instance.SetInUsed(schemeToUpdate.ID);
                            }
                            list_head_scheme_manager.instance.save();
                        });
                    }
                    else
                    {
                        Task.Run(async () =>
                        {
                            schemeToUpdate.IDDtos = listIDDtos.ToList();
                            await NewProtocol.GroupHeader.UpdateHeaderGroup(schemeToUpdate).ConfigureAwait(false);

                            list_head_scheme_manager.instance.save();
                        });
                    }
                }
                // The self-stock path returns even when no scheme was found, so it never falls
                // through to the board-name lookup.
                return;
            }
            // Non-self-stock schemes are keyed by the board type name as text.
            var temp = list_head_scheme_manager.instance.GetSchemeById(currentGridBoardType?.BoardTypeName.ToString());
            if (temp != null)
            {
                // Here the scheme takes the caller's list itself, not a copy as in the branches
                // above.
                temp.IDDtos = listIDDtos;
                list_head_scheme_manager.instance.UpdateScheme(temp);
                list_head_scheme_manager.instance.save();
                return;
            }

            // Self-stock boards never get a new scheme from this path.
            if (currentGridBoardType != null && currentGridBoardType.BoardType != (uint)GridBoardTypes.self_stock)
            {
                SchemeDto scheme = SchemeDto.CreateNewSchemeDto(currentGridBoardType?.BoardTypeName, string.Empty, "-1", "user", listIDDtos);
                list_head_scheme_manager.instance.AddScheme(scheme, (GridBoardTypes)currentGridBoardType.BoardType);
            }
        }

        public List<IDDtos> GetItemsDefs(string type)
        {
            return list_head_scheme_manager.instance.GetItemsDefs(type);
        }

        public List<IDDtos> GetItemsSystemDefs(TableGridIdentity type)
        {
            return list_head_scheme_manager.instance.GetItemsSystemDefs((GridBoardTypes)type.BoardType);
        }

        public List<IDDtos> GetItemsDefs(TableGridIdentity type)
        {
            return list_head_scheme_manager.instance.GetItemsDefs(GridIdentity.CreateGridIdentity((GridBoardTypes)type.BoardType, type.HeadGroupUniqueID));
        }
        public void SetBlockSchemeId(int blockId, string schemeId, bool UpCloud = true)
        {
            list_head_scheme_manager.instance.SetBlockSchemeId(blockId, schemeId, UpCloud);
        }
        /// <summary>
        /// Copied from the manager's static list when each wrapper is created; later changes to
        /// either list do not reach the other.
        /// </summary>
        public List<uint> UnSurportIds { get; set; } = list_head_scheme_manager.UnSurportIds.ToList();

        public object HeadSchemeManager { get; set; } = list_head_scheme_manager.instance;
    }
}
