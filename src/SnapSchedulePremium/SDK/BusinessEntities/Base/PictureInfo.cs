using System;
using System.Drawing;

using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base
{
	//****************************************************************************
	/// <summary>
	/// BLOB container used for loading images on demand
	/// </summary>
	//****************************************************************************
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TORSATRA System Designer - Design Version: 16  CodeGen Version: 15", "")]
	public class PictureInfo : BaseEntity
	{
		private int						id							= 0;
		private Image					picture						= null;
		private DateTime				dateCreated					= DateTime.Now;
		private DateTime				lastUpdated					= DateTime.Now;
		private byte[]					dBRowVersion				= null;
		public bool						IsLoaded					= false;

		/// <summary>
		/// Default constructor
		/// </summary>
		public PictureInfo() : base()
		{
			SetDefaults();

			IsDirty					= false;
		}

		/// <summary>
		/// Cloning constructor used internally
		/// </summary>
		/// <param name="id">PictureInfo ID</param>
		public PictureInfo(int id) : this()
		{
			this.id		= id;

			this.IsDirty  = false;
		}

		/// <summary>
		/// Constructor to be used only by DataManager
		/// </summary>
		/// <param name="id">PictureInfo ID</param>
		/// <param name="picture">Picture</param>
		/// <param name="dateCreated">Date Created</param>
		/// <param name="lastUpdated">Last Updated</param>
		/// <param name="dBRowVersion">Database Row Version</param>
		public PictureInfo(int id, Image picture, DateTime dateCreated, DateTime lastUpdated, byte[] dBRowVersion) : this()
		{
			this.id					= id;
			this.picture			= picture;
			this.dateCreated		= dateCreated;
			this.lastUpdated		= lastUpdated;
			this.dBRowVersion		= dBRowVersion;

			IsDirty					= false;
		}

		/// <summary>
		/// Clone this PictureInfo
		/// </summary>
		/// <returns>A copy of this PictureInfo</returns>
		public PictureInfo Clone()
		{
			return new PictureInfo()	 { ID					= this.id,
													Picture					= this.picture,
													DateCreated				= this.dateCreated,
													LastUpdated				= this.lastUpdated,
													DBRowVersion			= this.dBRowVersion,
													IsDirty					= false };
		}

		/// <summary>
		/// Copy this PictureInfo and clear the ID
		/// </summary>
		/// <returns>A new copy of this PictureInfo with a ID of 0 and dates the same as current</returns>
		public PictureInfo CopyNew()
		{
			return new PictureInfo()	 { ID					= 0,
													Picture					= this.picture,
													DateCreated				= this.dateCreated,
													LastUpdated				= this.lastUpdated,
													DBRowVersion			= this.dBRowVersion,
													IsDirty					= false };
		}

		/// <summary>
		/// PictureInfo ID
		/// </summary>
		public int ID
		{
			get
			{
				return id;
			}
			set
			{
				if( id != value )
				{
					id = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Picture
		/// </summary>
		public Image Picture
		{
			get
			{
				return picture;
			}
			set
			{
				if( picture != value )
				{
					picture = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Date Created
		/// </summary>
		public DateTime DateCreated
		{
			get
			{
				return dateCreated;
			}
			set
			{
				if( dateCreated != value )
				{
					dateCreated = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Last Updated
		/// </summary>
		public DateTime LastUpdated
		{
			get
			{
				return lastUpdated;
			}
			set
			{
				if( lastUpdated != value )
				{
					lastUpdated = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Database Row Version
		/// </summary>
		public byte[] DBRowVersion
		{
			get
			{
				return dBRowVersion;
			}
			set
			{
				if( dBRowVersion != value )
				{
					dBRowVersion = value;

					IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Determines if an entity is dirty.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				bool						temp					= base.IsDirty;

				return temp;
			}
		}

		/// <summary>
		/// Returns natural type string
		/// </summary>
		/// <returns>String representation of this object</returns>
		public override string ToString()
		{
			string						temp					= string.Empty;

			return temp;
		}
	}
}
