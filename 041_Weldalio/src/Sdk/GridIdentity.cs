namespace Weldalio.Sdk
{
    /// <summary>
    /// Which grid a header scheme belongs to: the board type, and for self-stock grids the
    /// header group's unique id (other boards key their scheme by the board type's name).
    /// </summary>
    public class GridIdentity
    {
        public GridBoardTypes? BoardType { get; set; }

        public string HeadGroupUniqueID { get; set; } = string.Empty;

        public static GridIdentity CreateGridIdentity(GridBoardTypes type)
        {
            return CreateGridIdentity(type, string.Empty);
        }

        /// <summary>
        /// The same pair (board type by name and number, and the id) as the newer table's identity.
        /// </summary>
        public static Weldalio.Table.TableGridIdentity CreateTableGridIdentity(GridBoardTypes type, string id)
        {
            return Weldalio.Table.TableGridIdentity.CreateGridIdentity(type.ToString(), (int)type, id);
        }

        /// <summary>
        /// The older grids' board: GridBoardTypes lists every board_type name, so the board of the same
        /// name, with no header group id. 049's older pool names its board THIRD_PARTY where 108's newer
        /// version of the same pool sets AnnualReportEarnings.
        /// </summary>
        public static implicit operator GridIdentity(board_type type)
        {
            return CreateGridIdentity(type == board_type.THIRD_PARTY ? GridBoardTypes.AnnualReportEarnings
                : (GridBoardTypes)System.Enum.Parse(typeof(GridBoardTypes), type.ToString()));
        }

        /// <summary>
        /// Whether the identity is the older grids' board (the grid functions compare the grid's board with a
        /// board_type): the same board, whatever its header group id.
        /// </summary>
        /// <summary>
        /// The older grids' board of this identity (the board_type of one of its board's names; AnnualReportEarnings
        /// is THIRD_PARTY), the header setting window's board; default_type when the board has none.
        /// </summary>
        public board_type Value
        {
            get
            {
                if (BoardType == GridBoardTypes.AnnualReportEarnings)
                {
                    return board_type.THIRD_PARTY;
                }
                board_type type = board_type.default_type;
                if (BoardType != null)
                {
                    Weldalio.Widgets.NewSecurityGrid.BoardTypeExtension.TryByName(BoardType.Value, out type);
                }
                return type;
            }
        }

        public static bool operator ==(GridIdentity identity, board_type type)
        {
            return identity?.BoardType != null && identity.BoardType == ((GridIdentity)type).BoardType;
        }

        public static bool operator !=(GridIdentity identity, board_type type)
        {
            return !(identity == type);
        }

        public static GridIdentity CreateGridIdentity(GridBoardTypes type, string id)
        {
            return new GridIdentity
            {
                BoardType = type,
                HeadGroupUniqueID = id,
            };
        }
    }
}
