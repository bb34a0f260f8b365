using System.Runtime.InteropServices;

// The id of the type library that /reg writes under TypeLib.
[assembly: Guid("4F1C2B7E-9A3D-4E58-B6C1-2D7E8F903A45")]
