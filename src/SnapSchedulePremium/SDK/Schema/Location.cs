/*
 * Column descriptors for the Location table, covering activity, code and description, IP and
 * geofence settings, contact and custom info links, and notes. Unlike the other schema classes
 * here, each field repeats the literal table name instead of using DatabaseTableName, so renaming
 * the table means changing the constant and every field.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Schema;

namespace TORSATRA.SnapSchedulePremium.SDK.Schema
{
    internal static class Location
    {
		internal const string DatabaseTableName = "Location";
		//-----------------------------------------------------------------------------------
		public readonly static Field ID = new Field("Location", "ID", SqlDbType.Int, typeof(int), false, false, true);
		public readonly static Field IsActive = new Field("Location", "IsActive", SqlDbType.Bit, typeof(bool), false, false, false);
		public readonly static Field Code = new Field("Location", "Code", SqlDbType.NVarChar, typeof(String), 20, true, false, false);
		public readonly static Field Description = new Field("Location", "Description", SqlDbType.NVarChar, typeof(String), 60, true, false, false);
		public readonly static Field IPAddresses = new Field("Location", "IPAddresses", SqlDbType.NVarChar, typeof(String), 256, true, false, false);
		/// <summary>
		/// The three geofence values are SqlDbType.Float, the 8-byte floating type that matches
		/// double, and each passes false as the first flag.
		/// </summary>
		public readonly static Field GeoFenceLatitude = new Field("Location", "GeoFenceLatitude", SqlDbType.Float, typeof(double), false, false, false);
		public readonly static Field GeoFenceLongitude = new Field("Location", "GeoFenceLongitude", SqlDbType.Float, typeof(double), false, false, false);
		public readonly static Field GeoFenceRadius = new Field("Location", "GeoFenceRadius", SqlDbType.Float, typeof(double), false, false, false);
		/// <summary>
		/// ContactInfoID and CustomInfoID both pass true as the middle flag and differ only in the
		/// first flag, which is true for CustomInfoID as it is for LastUpdated.
		/// </summary>
		public readonly static Field ContactInfoID = new Field("Location", "ContactInfoID", SqlDbType.Int, typeof(int), false, true, false);
		public readonly static Field CustomInfoID = new Field("Location", "CustomInfoID", SqlDbType.Int, typeof(int), true, true, false);
		/// <summary>
		/// Notes allows 1024 characters, four times the 256 of IPAddresses.
		/// </summary>
		public readonly static Field Notes = new Field("Location", "Notes", SqlDbType.NVarChar, typeof(String), 1024, true, false, false);
		public readonly static Field DateCreated = new Field("Location", "DateCreated", SqlDbType.DateTime, typeof(DateTime), false, false, false);
		public readonly static Field LastUpdated = new Field("Location", "LastUpdated", SqlDbType.DateTime, typeof(DateTime), true, false, false);
		public readonly static Field DBRowVersion = new Field("Location", "DBRowVersion", SqlDbType.Timestamp, typeof(byte[]), false, false, false);
    }
}
