namespace PelvoLix.Zaldezo
{
	/// <summary>
	/// Represents an item retained in the Classes section of the DWG file.
	/// </summary>
	/// <remarks>
	/// The Classes section consists of a list of these entities.
	/// </remarks>
	public class ClassDefinition
	{
		#region Private variables

		// Numbers used for class objects and entities
		private int class_number;

		private int proxy_flags;

		private bool WAS_A_ZOMBIE;

		private int cls_id;

		/// <summary>
		/// Item count, DWG version and maintenance version are read only from R18 onward. After an
		/// R15 parse they stay 0, and the R15 writer leaves them out.
		/// </summary>
		private int item_count;
		private int dwg_version;
		private int maintenance_version;

		private string app_name;

		private string cpp_class_name;

		private string dxf_class_name;

		#endregion

		/// <summary>
		/// Only the section parsers create instances, and they fill them through the internal
		/// setters, so the public surface is read-only.
		/// </summary>
		internal ClassDefinition()
		{
		}

		#region Properties

		/// <summary>
		/// Numbers used for class objects and entities.
		/// </summary>
		public int ClassNumber
		{
			get { return this.class_number; }
		}

		/// <summary>
		/// Proxy flags of the class.
		/// </summary>
		public int ProxyFlags
		{
			get { return this.proxy_flags; }
		}

		/// <summary>
		/// Whether the class was a zombie.
		/// </summary>
		public bool WasAZombie
		{
			get { return this.WAS_A_ZOMBIE; }
		}

		/// <summary>
		/// Class ID.
		/// </summary>
		public int ClassId
		{
			get { return this.cls_id; }
		}

		public int ItemCount
		{
			get { return this.item_count; }
		}

		public int DwgVersion
		{
			get { return this.dwg_version; }
		}

		public int MaintenanceVersion
		{
			get { return this.maintenance_version; }
		}

		/// <summary>
		/// Application name.
		/// </summary>
		public string AppName
		{
			get { return this.app_name; }
		}

		/// <summary>
		/// C++ Class name.
		/// </summary>
		public string ClassName
		{
			get { return this.cpp_class_name; }
		}

		/// <summary>
		/// DXF class name.
		/// </summary>
		public string DXFClassName
		{
			get { return this.dxf_class_name; }
		}
		#endregion

		internal void SetClassNumber(int anInt)
		{
			this.class_number = anInt;
		}

		internal void SetProxyFlags(int anInt)
		{
			this.proxy_flags = anInt;
		}

		/// <summary>
		/// Any nonzero flag reads as true. The writers always emit 1 for true, so a stored 2 is
		/// written back as 1.
		/// </summary>
		internal void SetWasAZombie(int aFlag)
		{
			if (aFlag == 0) { this.WAS_A_ZOMBIE = false; }
			else { this.WAS_A_ZOMBIE = true; }
		}

		internal void SetClassId(int anInt)
		{
			this.cls_id = anInt;
		}

		internal void SetItemCount(int anInt)
		{
			this.item_count = anInt;
		}

		internal void SetDwgVersion(int anInt)
		{
			this.dwg_version = anInt;
		}

		internal void SetMaintenanceVersion(int anInt)
		{
			this.maintenance_version = anInt;
		}

		internal void SetAppName(string aStr)
		{
			this.app_name = aStr;
		}

		internal void SetClassName(string aStr)
		{
			this.cpp_class_name = aStr;
		}

		internal void SetDxfClassName(string aStr)
		{
			this.dxf_class_name = aStr;
		}
	}
}
