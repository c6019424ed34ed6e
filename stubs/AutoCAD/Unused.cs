// A stand-in for AutoCAD's API: namespaces that src/ imports and takes nothing from, one type
// each so that its using lines resolve.
namespace Autodesk.AutoCAD.DatabaseServices { public class Database { } }
namespace Autodesk.AutoCAD.Geometry { public struct Point3d { } }
namespace Autodesk.AutoCAD.GraphicsInterface { public class Drawable { } }
namespace Autodesk.AutoCAD.GraphicsSystem { public class Manager { } }
namespace Autodesk.AutoCAD.Colors { public class Color { } }
