/*
 * Serves block and security lookups by forwarding to the SDK's static InitTransXml. The one method
 * with logic picks a security source depending on whether the block is a subdivided one.
 */
using System.Collections.Generic;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.Core;
using Weldalio.DataModel.Business;
namespace Weldalio.Context.Misc
{
    [WeldalioInterface(typeof(IInitTransXml))]
    class InitTransXml : Singleton<InitTransXml>, IInitTransXml
    {
        public List<Block> GetAllBlockBySecurityCode(Security security)
        {
            return Weldalio.Sdk.InitTransXml.GetAllBlockBySecurityCode(security);
        }

        /// <summary>
        /// Despite the method name, the argument is an int block type and is forwarded as given.
        /// </summary>
        public List<Block> GetBlockAreaByBlockId(int blockType)
        {
            return Weldalio.Sdk.InitTransXml.GetBlockAreaByBlockId(blockType);
        }

        public int GetBlockIdByBlockName(string blockName)
        {
            return Weldalio.Sdk.InitTransXml.GetBlockIdByBlockName(blockName);
        }

        public string GetBlockNameByBlockId(int blockId)
        {
            return Weldalio.Sdk.InitTransXml.GetBlockNameByBlockId(blockId);
        }

        public List<Block> GetSecondAreaByBlockId(int blockType)
        {
            return Weldalio.Sdk.InitTransXml.GetSecondAreaByBlockId(blockType);
        }

        public List<Security> GetSecuritiesByBlockId(Block block)
        {
            // Subdivided blocks take their members from GetConceptSecurities, other blocks from
            // GetSecuritiesByBlockId. The test goes through this class's own IsSubdivideBlock, so
            // it matches the public check.
            if (IsSubdivideBlock(block))
            {
                return Weldalio.Sdk.InitTransXml.GetConceptSecurities(block);
            }
            else
            {
                return Weldalio.Sdk.InitTransXml.GetSecuritiesByBlockId(block);
            }
                
               
        }

        public bool IsSubdivideBlock(Block block)
        {
            return Weldalio.Sdk.InitTransXml.IsSubdivideBlock(block);
        }
    }
}
