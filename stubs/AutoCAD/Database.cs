// Stand-in for AutoCAD's .NET API (runtime, geometry and drawing database): a plain in-memory
// drawing that lets the plug-in run where AutoCAD can't be had. An ObjectId holds its object;
// changes take effect at once, so a transaction only hands out objects and Abort undoes nothing.
// ReadDwgFile reads a plain text drawing format of this stand-in's own, not DWG.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    public class RXClass { }

    public class RXObject
    {
        static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();

        public static RXClass GetClass(Type type)
        {
            if (!classes.TryGetValue(type, out RXClass rxClass)) classes[type] = rxClass = new RXClass();
            return rxClass;
        }
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public struct Scale3d
    {
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public struct Matrix3d { }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite }

    public enum DuplicateRecordCloning { Replace }

    public class IdMapping { }

    public struct ObjectId
    {
        internal ObjectId(DBObject obj) { Obj = obj; }
        internal DBObject Obj { get; }
        public bool IsNull => Obj == null;
        /// <summary>
        /// Both erased flags are fixed at false here, unlike AutoCAD, where they turn true once the
        /// object is erased.
        /// </summary>
        public bool IsErased => false;
        public bool IsEffectivelyErased => false;
        public bool IsValid => !IsNull;
        public RXClass ObjectClass => RXObject.GetClass(Obj.GetType());
        public DBObject GetObject(OpenMode mode) => Obj;
    }

    public class ObjectIdCollection : List<ObjectId> { }

    public class DBObject : RXObject, IDisposable
    {
        public ObjectId ObjectId => new ObjectId(this);
        public void UpgradeOpen() { }
        public void Dispose() { }
        internal DBObject Copy() => (DBObject)MemberwiseClone();
    }

    public class Entity : DBObject { }

    public class BlockReference : Entity
    {
        internal ObjectId Block;

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position;
            Block = blockTableRecord;
        }

        public string Name => ((BlockTableRecord)Block.Obj).Name;
        public Point3d Position { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1, 1, 1);
        /// <summary>
        /// An empty matrix here, where AutoCAD gives the reference's real block transform.
        /// </summary>
        public Matrix3d BlockTransform => new Matrix3d();
    }

    public class AttributeDefinition : Entity
    {
        public string Tag { get; set; }
        public string TextString { get; set; }
    }

    public class AttributeReference : Entity
    {
        public string Tag { get; set; }
        public string TextString { get; set; }

        public void SetAttributeFromBlock(AttributeDefinition definition, Matrix3d blockTransform)
        {
            // Only the tag and text are copied here and the transform is ignored, while AutoCAD
            // also places the attribute by the block transform.
            Tag = definition.Tag;
            TextString = definition.TextString;
        }
    }

    public class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        readonly Dictionary<string, ObjectId> records = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public bool Has(string name) => records.ContainsKey(name);

        public ObjectId this[string name] =>
            records.TryGetValue(name, out ObjectId id) ? id : throw new Runtime.Exception("No record named " + name);

        /// <summary>
        /// A record whose name is already present replaces the old one here, where AutoCAD throws
        /// on a duplicate name.
        /// </summary>
        public ObjectId Add(SymbolTableRecord record) => records[record.Name] = record.ObjectId;

        public IEnumerator<ObjectId> GetEnumerator() => records.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BlockTable : SymbolTable { }

    public class LayerTable : SymbolTable { }

    public class LayerTableRecord : SymbolTableRecord
    {
        public bool IsOff { get; set; }
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        internal readonly List<Entity> Entities = new List<Entity>();

        public bool IsLayout => Name == ModelSpace;
        public bool IsAnonymous => Name.StartsWith("*") && !IsLayout;

        public ObjectId AppendEntity(Entity entity)
        {
            Entities.Add(entity);
            return entity.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator() => Entities.Select(entity => entity.ObjectId).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Group : DBObject
    {
        readonly List<ObjectId> entityIds = new List<ObjectId>();

        /// <summary>
        /// Both arguments are ignored here; AutoCAD takes the first as the group's description, so
        /// in this stub Description stays null until it is set.
        /// </summary>
        public Group(string name, bool selectable) { }

        public string Description { get; set; }
        public void Append(ObjectId id) => entityIds.Add(id);
        public void InsertAt(int index, ObjectIdCollection ids) => entityIds.InsertRange(index, ids);
        public ObjectId[] GetAllEntityIds() => entityIds.ToArray();
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        readonly Dictionary<string, ObjectId> entries = new Dictionary<string, ObjectId>();

        public ObjectId SetAt(string key, DBObject value) => entries[key] = value.ObjectId;

        public IEnumerator<DBDictionaryEntry> GetEnumerator() =>
            entries.Select(entry => new DBDictionaryEntry(entry.Key, entry.Value)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode);
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
        public void Commit() { }
        public void Abort() { }
        public void Dispose() { }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => id.GetObject(mode);
    }

    public class Database : IDisposable
    {
        readonly BlockTable blocks = new BlockTable();

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            // The arguments are ignored and only model space is made, while AutoCAD's default
            // drawing also holds paper space and layer 0; the layer table here starts empty.
            blocks.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
        }

        public ObjectId BlockTableId => blocks.ObjectId;
        public ObjectId LayerTableId { get; } = new LayerTable().ObjectId;
        public ObjectId GroupDictionaryId { get; } = new DBDictionary().ObjectId;
        public TransactionManager TransactionManager { get; } = new TransactionManager();

        /// <summary>
        /// Reads the stand-in's text drawing: '#' starts a comment; every other line is
        /// "names|entity|entity...", defining one block of those entities for each name. A name
        /// "prefix_033..126" stands for prefix_033 to prefix_126. An entity is "R block x y", a
        /// reference to a block at (x, y), or "A tag value", an attribute definition.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare share, bool allowCPConversion, string password)
        {
            try
            {
                string[][] lines = File.ReadAllLines(fileName).Where(line => !line.StartsWith("#"))
                    .Select(line => line.Split('|')).ToArray();
                foreach (string[] line in lines)
                    foreach (string name in Names(line[0]))
                        blocks.Add(new BlockTableRecord { Name = name });
                foreach (string[] line in lines)
                    foreach (string name in Names(line[0]))
                        foreach (string[] entity in line.Skip(1).Select(entity => entity.Split(' ')))
                            ((BlockTableRecord)blocks[name].Obj).AppendEntity(entity[0] == "R"
                                ? new BlockReference(new Point3d(Number(entity[2]), Number(entity[3]), 0), blocks[entity[1]])
                                : (Entity)new AttributeDefinition { Tag = entity[1], TextString = entity[2] });
            }
            catch (System.Exception ex)
            {
                throw new Runtime.Exception("Can't read " + fileName + ": " + ex.Message);
            }
        }

        static double Number(string text) => double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);

        static IEnumerable<string> Names(string names)
        {
            foreach (string name in names.Split(' '))
            {
                int dots = name.IndexOf("..");
                if (dots < 0)
                {
                    yield return name;
                    continue;
                }
                string last = name.Substring(dots + 2);
                string prefix = name.Substring(0, dots - last.Length);
                for (int i = int.Parse(name.Substring(prefix.Length, last.Length)); i <= int.Parse(last); i++)
                    yield return prefix + i.ToString(new string('0', last.Length));
            }
        }

        /// <summary>
        /// Copies the blocks into the block table of another database, replacing same-name blocks
        /// in place; references between the copied blocks point at the copies.
        /// </summary>
        public void WblockCloneObjects(ObjectIdCollection ids, ObjectId owner, IdMapping mapping,
            DuplicateRecordCloning cloning, bool deferTranslation)
        {
            // The mapping is left empty here, while AutoCAD fills it with each source object and
            // its clone.
            BlockTable table = (BlockTable)owner.Obj;
            Dictionary<DBObject, BlockTableRecord> copies = new Dictionary<DBObject, BlockTableRecord>();
            foreach (ObjectId id in ids)
            {
                string name = ((BlockTableRecord)id.Obj).Name;
                BlockTableRecord copy = table.Has(name) ? (BlockTableRecord)table[name].Obj : new BlockTableRecord { Name = name };
                copy.Entities.Clear();
                table.Add(copy);
                copies[id.Obj] = copy;
            }
            foreach (KeyValuePair<DBObject, BlockTableRecord> pair in copies)
                foreach (Entity entity in ((BlockTableRecord)pair.Key).Entities)
                {
                    Entity copy = (Entity)entity.Copy();
                    if (copy is BlockReference reference && copies.TryGetValue(reference.Block.Obj, out BlockTableRecord block))
                        reference.Block = block.ObjectId;
                    pair.Value.AppendEntity(copy);
                }
        }

        public void Dispose() { }
    }
}
