// Plain stand-in for the Revit host's API (RevitAPI.dll: Autodesk.Revit.DB, .ApplicationServices, .Attributes,
// .Exceptions): only the types and members that EVTALOR calls, doing the least that lets its code run. Not Revit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public record ElementId(long Value)
    {
        public static readonly ElementId InvalidElementId = new(-1L);
    }

    public enum BuiltInCategory : long
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_Floors = -2000032,
        OST_Roofs = -2000035,
        OST_Stairs = -2000120
    }

    public class Category
    {
        public Category(BuiltInCategory category, string name) { Id = new ElementId((long)category); Name = name; }
        public ElementId Id { get; }
        public string Name { get; }
    }

    public class Element
    {
        public ElementId Id { get; internal set; }
        public string Name { get; set; }
        public Category Category { get; set; }
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public ElementId GetTypeId() => TypeId;
        internal Element Copy() => (Element)MemberwiseClone();
    }

    public class ElementType : Element { }

    public class FamilySymbol : ElementType
    {
        public bool IsActive { get; private set; }
        public void Activate() => IsActive = true;
    }

    public class Family : Element
    {
        internal readonly HashSet<ElementId> SymbolIds = new();
        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(SymbolIds);
    }

    public class ElementSet { }

    /// <summary>A document holds its elements.</summary>
    public class Document
    {
        private long _nextId = 1;
        public List<Element> Elements { get; } = new();

        public T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(_nextId++);
            Elements.Add(element);
            return element;
        }

        public Element GetElement(ElementId id) => Elements.FirstOrDefault(e => e.Id == id);

        /// <summary>Adds a family named after the file, with one inactive type.</summary>
        public bool LoadFamily(string filename, out Family family)
        {
            // The file is never opened and each call adds a new family with one type named after
            // it; Revit reads the family and its types from the file and returns false for a
            // family already loaded.
            string name = Path.GetFileNameWithoutExtension(filename);
            family = Add(new Family { Name = name });
            family.SymbolIds.Add(Add(new FamilySymbol { Name = name }).Id);
            return true;
        }

        public void Regenerate() { }
        public bool Close(bool saveModified) => true;
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;
        public FilteredElementCollector(Document document) { _elements = document.Elements; }

        public FilteredElementCollector OfClass(Type type)
        {
            _elements = _elements.Where(type.IsInstanceOfType);
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            _elements = _elements.Where(e => e is not ElementType);
            return this;
        }

        public IEnumerator<Element> GetEnumerator() => _elements.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Does nothing.</summary>
    public class Transaction : IDisposable
    {
        /// <summary>
        /// Revit throws when a document is changed without a started transaction; nothing here
        /// checks for one.
        /// </summary>
        public Transaction(Document document, string name) { }
        public void Start() { }
        public void Commit() { }
        public void Dispose() { }
    }

    public class Transform { }
    public class CopyPasteOptions { }

    public static class ElementTransformUtils
    {
        /// <summary>Adds a copy of each element to the destination, under a new id.</summary>
        public static ICollection<ElementId> CopyElements(Document source, ICollection<ElementId> elementIds, Document destination, Transform transform, CopyPasteOptions options)
            => elementIds.Select(id => destination.Add(source.GetElement(id).Copy()).Id).ToList();
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class ControlledApplication
    {
        public string VersionNumber { get; set; }
    }

    public class Application : ControlledApplication
    {
        /// <summary>Gives an empty document.</summary>
        public DB.Document OpenDocumentFile(string filePath) => new();
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class OperationCanceledException : Exception { }
}
