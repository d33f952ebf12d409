// Stand-in for the Google.Cloud.Firestore mapping attributes ([FirestoreData], [FirestoreProperty], [FirestoreDocumentId]).
namespace Google.Cloud.Firestore;

/// <summary>
/// Unlike the library's attribute, this one has no UnknownPropertyHandling or ConverterType
/// settings.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public sealed class FirestoreDataAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class FirestorePropertyAttribute : Attribute
{
    public string Name { get; }
    public FirestorePropertyAttribute() { }
    public FirestorePropertyAttribute(string name) => Name = name;
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class FirestoreDocumentIdAttribute : Attribute { }
