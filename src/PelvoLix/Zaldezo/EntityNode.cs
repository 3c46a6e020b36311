namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// One entity of a block as EntityDatabase sees it while walking and filtering: its handle, the
	/// handle of the entity after it, its layer name and type, and for inserts the handle of the
	/// block they reference. The file layout decides how the next handle is found, so each layout
	/// has its own subclass.
	/// </summary>
	internal abstract class EntityNode
	{
		/// <summary>
		/// The handle of this entity.
		/// </summary>
		internal abstract ulong GetHandle();

		/// <summary>
		/// The handle of the entity that follows this one in the block.
		/// </summary>
		internal abstract ulong GetNextHandle();

		/// <summary>
		/// The name of the layer the entity is on.
		/// </summary>
		internal abstract string GetLayerName();

		internal abstract ObjectType GetObjectType();

		/// <summary>
		/// The handle of the block an insert references; zero for any other entity.
		/// </summary>
		internal abstract ulong GetBlockHandle();

		internal abstract void SetBlockHandle(ulong handle);
	}
}
