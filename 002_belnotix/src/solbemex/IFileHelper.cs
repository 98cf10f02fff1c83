namespace solbemex
{
	/// <summary>
	/// AnimFramework 的序列化/反序列化辅助接口. 该接口应当由游戏开发者来实现.
	/// </summary>
	public interface IFileHelper
	{
		// part.lookupTable 必须是已经构建好的;
		void OnAfterDeserialize(AnimPart part);
		/// <summary>
		/// Called before an AnimPart is serialized.
		/// </summary>
		void OnBeforeSerialize(AnimPart part);
		
		void OnAfterDeserialize(AnimFramework fw);
		void OnBeforeSerialize(AnimFramework fw);
	}
}
