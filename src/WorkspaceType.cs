/*
 * Enumerates workspace source kinds; Default is member zero, so an unassigned value reads as
 * Default.
 */
using System;
using ESRI.ArcGIS.Geodatabase;

namespace TALDAVEL.Framework.AE.Enum
{
    public enum WorkspaceTypeEnum
    {
        Default,
        SDEConn,
        SDEFile,
        ShapeFile,
        CADFile,
        MDBFile,
        GDBFile,
        RasterConn,
        RasterFile,
        SQLite
    }
}
