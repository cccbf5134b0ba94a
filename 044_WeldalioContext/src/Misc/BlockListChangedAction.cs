namespace Weldalio.Context.Misc
{
		/// <summary>
		/// Update is kept separate from Modify; the values 0 to 4 are explicit and must stay
		/// stable.
		/// </summary>
		public enum BlockListChangedAction
		{
				/// <summary>
				/// 增加
				/// </summary>
				Add=0,
				/// <summary>
				/// 移除
				/// </summary>
				Remove=1,
				/// <summary>
				/// 修改
				/// </summary>
				Modify=2,
				/// <summary>
				/// 排序
				/// </summary>
				Sort=3,
				/// <summary>
				/// 更新名称
				/// </summary>
				Update=4,
			// The smart stock pick's names: a block created, a block's content updated.
			CREATE = Add,
			UPDATECONTENT = Update
		}
}
