using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.Tests.Sdk;
using Xunit;

namespace Weldalio.Tests.Controls
{
    [Collection("SignedInUser")]
    public class TableHeaderDragTests
    {
        // A header dropped on the table (its DragHeader event): the column moves after the one it was
        // dropped on, and the table's scheme service (here the block column page's) keeps that order.
        [Fact]
        public void ADraggedColumnMovesAfterItsDropColumnAndTheSchemeKeepsTheOrder()
        {
            IAuthToken before = NewProtocol.CurrentToken;
            var token = DispatchProxy.Create<IAuthToken, HotKeyManagerTests.Signed>();
            ((HotKeyManagerTests.Signed)(object)token).Account = "drag" + Guid.NewGuid().ToString("N");
            NewProtocol.CurrentToken = token;
            string id = "9" + Guid.NewGuid().ToString("N");
            var identity = TableGridIdentity.CreateGridIdentity("block_same", (int)GridBoardTypes.selfstock_type, id);
            try
            {
                var columns = new[] { 0, 1, 2, 3 }.Select(n => new IDDtos { ID = n, FieldName = "c" + n, Type = IDDtosTypes.hq }).ToList();
                HeadSchemeManager.ModifyHeadItems(columns, columns[0], columns[3]);
                IHeadSchemeInterface scheme = new BlockSameGridHeadManager { TableIdentity = identity };
                scheme.UpdateSchemeOrder(identity, columns);

                Assert.Equal(new[] { 0, 3, 1, 2 }, new BlockSameGridHeadManager().GetItemsDefs(identity).Select(c => c.ID));
            }
            finally
            {
                NewProtocol.CurrentToken = token;
                string path = BlockSameHeaderManager.GetUserPath(id);
                NewProtocol.CurrentToken = before;
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }
    }
}
