namespace tk2dRuntime
{
	/// <summary>
	/// ISpriteCollectionForceBuild implementation allows the underlying
	/// sprite collection to be rebuilt.
	/// </summary>
	public interface ISpriteCollectionForceBuild
	{
		/// <summary>
		/// Lets callers pick out only those depending on a given collection.
		/// </summary>
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
		/// <summary>
		/// Rebuilds the affected collection.
		/// </summary>
		void ForceBuild();
	}
}
