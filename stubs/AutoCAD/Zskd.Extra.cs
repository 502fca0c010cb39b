namespace Autodesk.AutoCAD.DatabaseServices
{
    // Helper "zskd": members the issue 8/9 code calls and the stand-in lacks.
    public partial class ObjectIdCollection
    {
        public ObjectIdCollection(ObjectId[] ids) { foreach (var id in ids) Add(id); }
    }
}
