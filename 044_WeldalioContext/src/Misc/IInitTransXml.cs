using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 表示转换后符合定义的通信版本的拼接关系
    /// 通信版本定义：InitSaveData.xml第一版，windows的InitTransXML.cs;
    ///   fastgrid点击之后提供的协议查询android客户端7.15版本。
    /// 可以根据security找到与它关联的self_sixty_index_1（板块id）的板块，
    /// 也可以根据板块简称找到板块id，或者根据板块id找到板块简称
    /// 可以根据板块id（或者简称）获取证券实例，
    /// 也可以根据证券实体找到所属板块id和板块简称（包括自选板块)
    /// </summary>
    public interface IInitTransXml: IWeldalioInterface
    {
        /// <summary>
        /// 根据板块id找到它的下级板块集合（一级板块）
        /// </summary>
        /// <param name="blockType"></param>
        /// <returns></returns>
        List<Block> GetBlockAreaByBlockId(int blockType);

        /// <summary>
        /// 根据板块id找到它的下级板块集合（二级板块）
        /// </summary>
        /// <param name="blockType"></param>
        /// <returns></returns>
        List<Block> GetSecondAreaByBlockId(int blockType);

        /// <summary>
        /// 根据证券实例拿到它关联的所有板块
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        List<Block> GetAllBlockBySecurityCode(Security security);

        /// <summary>
        /// 根据板块id获取板块名称
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        string GetBlockNameByBlockId(int blockId);

        /// <summary>
        /// 根据板块名称获取板块id
        /// </summary>
        /// <param name="blockName"></param>
        /// <returns></returns>
        int GetBlockIdByBlockName(string blockName);

        /// <summary>
        /// 根据板块id获取与它关联的证券
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        List<Security> GetSecuritiesByBlockId(Block block);

        /// <summary>
        /// 判断是否是细分行业
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        bool IsSubdivideBlock(Block block);
    }
}
