using System;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;


namespace SQLite4Unity3d
{
    /// <summary>
    /// AllImplicit (3) equals ImplicitPK | ImplicitIndex. AutoIncPK is a separate bit (4) and must
    /// be added explicitly, so AllImplicit | AutoIncPK is 7.
    /// </summary>
    [Flags]
    public enum CreateFlags
    {
        /// <summary>
        /// Use the default creation options
        /// </summary>
        None = 0x000,
        /// <summary>
        /// Create a primary key on the column that's decorated with [PrimaryKey] attribute, or on a propery named 'Id'.
        /// </summary>
        ImplicitPK = 0x001,
        /// <summary>
        /// Create indices on properties ending in 'Id'.
        /// </summary>
        ImplicitIndex = 0x002,
        /// <summary>
        /// When 'CreateAllTables' is called, also this type to the list of known types if they are referred to from other known types.
        /// </summary>
        AllImplicit = 0x003,
        /// <summary>
        /// This is undocumented.
        /// </summary>
        AutoIncPK = 0x004,
    }
}
