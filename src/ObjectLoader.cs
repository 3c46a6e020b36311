/*
 * Turns object handles into parsed drawing objects. Each load fetches the handle's bytes from the
 * drawing core's section map. ReadObjectType reads the leading values and the type code, and
 * ResolveObjectType maps that code to an ObjectType through either the drawing's class definitions
 * (codes 500 and up) or the RecordCode table. CreateObject or CreateEntity then constructs the
 * matching instance and calls its ReadFromBytes. The GetObject and LoadObject methods share a
 * per-loader dictionary keyed by handle that keeps non-entity results for reuse, while entities
 * are rebuilt on every call. Missing bytes, unresolvable codes and unexpected types are raised as
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PelvoLix.Zaldezo;


internal sealed partial class ObjectLoader {
    
    /// <summary>
    /// Drawing whose core supplies the section map, the file format version and the class
    /// definitions for every load. Each instance built here also receives it through its
    /// constructor. DebuggerBrowsable(Never) hides the field from debugger variable windows.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private PelvoLix.Zaldezo.Drawing drawing;
    
    /// <summary>
    /// Handle-to-instance cache shared by GetObjectCached, LoadObjectCached, GetObjectOfTypeCached
    /// and LoadObjectOfType. A result is added only when its IsEntity is false and the caller
    /// passed addToCache true, so after its first cached load a handle maps to one shared instance.
    /// No method here removes or replaces entries, so a cached instance stays for the loader's
    /// lifetime. GetEntity and GetEntityOfType neither read nor fill it.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.Generic.Dictionary<ulong, PelvoLix.Zaldezo.DrawingObject> cache;
    
    /// <summary>
    /// Stored by SetHandle and returned by GetHandle. Each load method takes a parameter that is
    /// also named handle, which shadows this field inside those methods, so the value kept here
    /// plays no part in what they fetch.
    /// </summary>
    private ulong handle;
    
    /// <summary>
    /// Public int fields Tag1 through Tag9, initialised to 1 through 9 in order, each hidden from
    /// debugger variable windows by DebuggerBrowsable(Never).
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag1 = 1;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag2 = 2;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag3 = 3;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag4 = 4;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag5 = 5;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag6 = 6;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag7 = 7;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag8 = 8;
    
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag9 = 9;
    
    /// <summary>
    /// Keeps the given drawing and starts with an empty cache. Nothing is read from the drawing
    /// here; its core is first used by the first load call.
    /// </summary>
    public ObjectLoader(PelvoLix.Zaldezo.Drawing drawing) {
        this.drawing = drawing;
        this.cache = new System.Collections.Generic.Dictionary<ulong, PelvoLix.Zaldezo.DrawingObject>();
    }
    
    /// <summary>
    /// Loads a handle with caching turned on, exactly as GetObjectCached(handle, true) does. A
    /// second call for the same non-entity handle returns the instance stored by the first call,
    /// while an entity handle is fetched and parsed again each time.
    /// </summary>
    public PelvoLix.Zaldezo.DrawingObject GetObject(ulong handle) {
        return this.GetObjectCached(handle, true);
    }
    
    /// <summary>
    /// Returns the cached instance for handle when one exists. Otherwise it fetches the raw bytes,
    /// resolves their type, builds and parses the instance through CreateObject, and caches it if
    /// it is not an entity and addToCache is true. Passing false gives a fresh instance without
    /// storing it, but an entry made earlier by another call is still returned. Throws
    /// MissingDataException when the section map has no bytes and UnknownObjectTypeException when
    /// the type code cannot be resolved.
    /// </summary>
    public PelvoLix.Zaldezo.DrawingObject GetObjectCached(ulong handle, bool addToCache) {
        PelvoLix.Zaldezo.DrawingObject result = null;
        byte[] data = null;
        // Testing ContainsKey before using the indexer means a missing key is handled by the else
        // branch rather than by an exception. LoadObjectCached reaches the same result by catching
        // KeyNotFoundException instead.
        if (this.cache.ContainsKey(handle)) {
            result = this.cache[handle];
        }
        else {
            // The section map is asked again on every cache miss. The result is the byte block for
            // this handle, and a null result here leads to MissingDataException below.
            data = this.drawing.GetCore().dwgGetSectionMap().GetChunkData(handle);
            // Only null is rejected. An empty array is not null, so it goes on to ReadObjectType
            // like any other block.
            if ((data != null)) {
                PelvoLix.Zaldezo.ObjectType type;
                PelvoLix.Zaldezo.ClassDefinition classDefinition;
                // ReadObjectType parses only the leading part of data to get the type.
                // classDefinition comes back non-null only when the type resolves to
                // RegisteredObject or RegisteredEntity through the class definitions, and
                // CreateObject needs it in those cases for the app and class names.
                type = this.ReadObjectType(data, out classDefinition);
                // ResolveObjectType returns Unknown only when a code below 500 matches no
                // RecordCode entry. Codes of 500 and up always end as a named type or as one of
                // the two registered fallbacks. The exception message is fetched from
                // StringLookup.
                if ((type == PelvoLix.Zaldezo.ObjectType.Unknown)) {
                    throw new UnknownObjectTypeException(StringLookup.GetString(-704701988));
                }
                // CreateObject builds the instance for any resolved type, passes entity types on
                // to CreateEntity, and reads data into the instance before returning. The object
                // it returns may be a Shapefile built in place of a TextStyle.
                result = this.CreateObject(data, type, classDefinition);
                // Only non-entity results are cached, so entities are built and parsed anew on
                // each request. This Add is reached only after the lookup above found no entry for
                // handle; Dictionary.Add would throw ArgumentException if the key were already
                // present.
                if ((result.IsEntity == false)) {
                    if (addToCache) {
                        this.cache.Add(handle, result);
                    }
                }
            }
            else {
                // Raised when GetChunkData returns null for the handle. No instance is created and
                // the cache is left as it was.
                throw new MissingDataException();
            }
        }
        // Every path that reaches this return has assigned result, either from the cache or from
        // CreateObject; every other path has thrown.
        return result;
    }
    
    /// <summary>
    /// Follows the same contract as GetObjectCached: it returns the cached instance when one is
    /// present. Otherwise it fetches, resolves, builds and parses the instance, and caches
    /// non-entity results when addToCache is true. The only difference is how a cache miss is
    /// detected: by catching KeyNotFoundException from the dictionary indexer rather than by
    /// testing ContainsKey first.
    /// </summary>
    public PelvoLix.Zaldezo.DrawingObject LoadObjectCached(ulong handle, bool addToCache) {
        PelvoLix.Zaldezo.DrawingObject result = null;
        byte[] data = null;
        try {
            // Only this indexer read sits inside the try block, so the catch below handles just
            // the missing-key case. Exceptions thrown by the load steps inside the catch block
            // propagate to the caller as they are.
            result = this.cache[handle];
        }
        catch (System.Collections.Generic.KeyNotFoundException ) {
            data = this.drawing.GetCore().dwgGetSectionMap().GetChunkData(handle);
            if ((data != null)) {
                PelvoLix.Zaldezo.ObjectType type;
                PelvoLix.Zaldezo.ClassDefinition classDefinition;
                type = this.ReadObjectType(data, out classDefinition);
                if ((type == PelvoLix.Zaldezo.ObjectType.Unknown)) {
                    throw new UnknownObjectTypeException(StringLookup.GetString(-704701988));
                }
                result = this.CreateObject(data, type, classDefinition);
                if ((result.IsEntity == false)) {
                    if (addToCache) {
                        this.cache.Add(handle, result);
                    }
                }
            }
            else {
                // An exception thrown inside a catch block is not caught by that same handler, so
                // MissingDataException, like UnknownObjectTypeException above, reaches the caller.
                throw new MissingDataException();
            }
        }
        return result;
    }
    
    /// <summary>
    /// Loads a handle with caching on and requires the result to have expectedType, exactly as
    /// GetObjectOfTypeCached(handle, expectedType, true) does. A mismatch raises
    /// TypeMismatchException.
    /// </summary>
    public PelvoLix.Zaldezo.DrawingObject GetObjectOfType(ulong handle, PelvoLix.Zaldezo.ObjectType expectedType) {
        return this.GetObjectOfTypeCached(handle, expectedType, true);
    }
    
    /// <summary>
    /// Works like GetObjectCached but compares result.ObjectType with expectedType on both the
    /// cached path and the freshly built path. For example, asking for Layer on a handle whose
    /// bytes resolve to Linetype builds and parses the Linetype, then throws TypeMismatchException
    /// before the cache step, so nothing is cached. A cache hit of the wrong type also throws, but
    /// the cached entry stays where it is.
    /// </summary>
    public PelvoLix.Zaldezo.DrawingObject GetObjectOfTypeCached(ulong handle, PelvoLix.Zaldezo.ObjectType expectedType, bool addToCache) {
        PelvoLix.Zaldezo.DrawingObject result = null;
        byte[] data = null;
        if (this.cache.ContainsKey(handle)) {
            result = this.cache[handle];
            // The check runs on the cached instance on every call. The cache holds whatever type
            // was first loaded for the handle, regardless of what a later caller expects.
            if ((result.ObjectType != expectedType)) {
                throw new TypeMismatchException();
            }
        }
        else {
            // Reached only on a cache miss. A cached handle is not read again, even when another
            // caller asks for a different expected type.
            data = this.drawing.GetCore().dwgGetSectionMap().GetChunkData(handle);
            if ((data != null)) {
                PelvoLix.Zaldezo.ObjectType type;
                PelvoLix.Zaldezo.ClassDefinition classDefinition;
                type = this.ReadObjectType(data, out classDefinition);
                if ((type == PelvoLix.Zaldezo.ObjectType.Unknown)) {
                    throw new UnknownObjectTypeException(StringLookup.GetString(-704701988));
                }
                result = this.CreateObject(data, type, classDefinition);
                // The comparison runs after CreateObject has parsed the bytes, so a mismatch still
                // costs a full read. It uses result.ObjectType rather than the resolved type, so
                // it checks the object actually returned, which includes a Shapefile built in
                // place of a TextStyle.
                if ((result.ObjectType != expectedType)) {
                    throw new TypeMismatchException();
                }
                // Reached only when the type matched, so the cache holds only instances that
                // passed a caller's type check. As in the other loaders, entities and calls with
                // addToCache false leave the cache as it was.
                if ((result.IsEntity == false)) {
                    if (addToCache) {
                        this.cache.Add(handle, result);
                    }
                }
            }
            else {
                throw new MissingDataException();
            }
        }
        return result;
    }
    
    /// <summary>
    /// Try/catch counterpart of GetObjectOfTypeCached, with the same type check on a hit and on a
    /// miss, the same caching rule and the same exceptions. Unlike GetObjectOfType it has no
    /// overload that supplies a default, so callers always pass addToCache.
    /// </summary>
    public PelvoLix.Zaldezo.DrawingObject LoadObjectOfType(ulong handle, PelvoLix.Zaldezo.ObjectType expectedType, bool addToCache) {
        PelvoLix.Zaldezo.DrawingObject result = null;
        byte[] data = null;
        try {
            result = this.cache[handle];
            // The TypeMismatchException thrown here is not a KeyNotFoundException, so the catch
            // below does not intercept it and it reaches the caller directly.
            if ((result.ObjectType != expectedType)) {
                throw new TypeMismatchException();
            }
        }
        catch (System.Collections.Generic.KeyNotFoundException ) {
            data = this.drawing.GetCore().dwgGetSectionMap().GetChunkData(handle);
            if ((data != null)) {
                PelvoLix.Zaldezo.ObjectType type;
                PelvoLix.Zaldezo.ClassDefinition classDefinition;
                type = this.ReadObjectType(data, out classDefinition);
                if ((type == PelvoLix.Zaldezo.ObjectType.Unknown)) {
                    throw new UnknownObjectTypeException(StringLookup.GetString(-704701988));
                }
                result = this.CreateObject(data, type, classDefinition);
                // As in GetObjectOfTypeCached, the mismatch is thrown before the caching step, so
                // a wrongly typed object is parsed and then discarded rather than stored.
                if ((result.ObjectType != expectedType)) {
                    throw new TypeMismatchException();
                }
                if ((result.IsEntity == false)) {
                    if (addToCache) {
                        this.cache.Add(handle, result);
                    }
                }
            }
            else {
                throw new MissingDataException();
            }
        }
        return result;
    }
    
    /// <summary>
    /// Builds and parses an entity for handle without reading or filling the cache, so every call
    /// reads the bytes and returns a new instance. The type is resolved exactly as the object
    /// loaders resolve it, but the result goes straight to CreateEntity rather than CreateObject,
    /// and CreateEntity has branches only for entity types. Missing bytes throw
    /// MissingDataException and an unresolvable type throws UnknownObjectTypeException.
    /// </summary>
    public PelvoLix.Zaldezo.DrawingEntity GetEntity(ulong handle) {
        PelvoLix.Zaldezo.DrawingEntity result = null;
        byte[] data = null;
        // No cache lookup comes before this fetch, unlike in the GetObject family, so repeated
        // calls for one handle each go to the section map.
        data = this.drawing.GetCore().dwgGetSectionMap().GetChunkData(handle);
        if ((data != null)) {
            PelvoLix.Zaldezo.ObjectType type;
            PelvoLix.Zaldezo.ClassDefinition classDefinition;
            // Uses the same header reads as the cached loaders, so entity and non-entity handles
            // are told apart only by the type code in their own bytes.
            type = this.ReadObjectType(data, out classDefinition);
            if ((type == PelvoLix.Zaldezo.ObjectType.Unknown)) {
                throw new UnknownObjectTypeException(StringLookup.GetString(-704701988));
            }
            // CreateEntity constructs the entity and calls ReadFromBytes itself, so the instance
            // returned here is already populated. classDefinition matters only when the type is
            // RegisteredEntity.
            result = this.CreateEntity(data, type, classDefinition);
        }
        else {
            throw new MissingDataException();
        }
        return result;
    }
    
    /// <summary>
    /// Uncached entity load with a type check. The entity is built and fully parsed first, then its
    /// ObjectType is compared with expectedType, and TypeMismatchException is thrown if they
    /// differ. As with GetEntity, each call produces a new instance and no cache is involved, so a
    /// failed check leaves no state behind in the loader.
    /// </summary>
    public PelvoLix.Zaldezo.DrawingEntity GetEntityOfType(ulong handle, PelvoLix.Zaldezo.ObjectType expectedType) {
        PelvoLix.Zaldezo.DrawingEntity result = null;
        byte[] data = null;
        data = this.drawing.GetCore().dwgGetSectionMap().GetChunkData(handle);
        if ((data != null)) {
            PelvoLix.Zaldezo.ObjectType type;
            PelvoLix.Zaldezo.ClassDefinition classDefinition;
            type = this.ReadObjectType(data, out classDefinition);
            if ((type == PelvoLix.Zaldezo.ObjectType.Unknown)) {
                throw new UnknownObjectTypeException(StringLookup.GetString(-704701988));
            }
            result = this.CreateEntity(data, type, classDefinition);
            // Compares against the created instance rather than the resolved type value, so the
            // check uses the ObjectType that the entity itself reports after reading.
            if ((result.ObjectType != expectedType)) {
                throw new TypeMismatchException();
            }
        }
        else {
            throw new MissingDataException();
        }
        return result;
    }
    
    /// <summary>
    /// Reads only the leading part of the object bytes and returns the resolved ObjectType, passing
    /// out the class definition for registered types. It opens a local BitStream over data, skips
    /// the leading values whose layout depends on the file version, reads the type code with
    /// ReadTypeCode and passes that code to ResolveObjectType. The stream is dropped afterwards;
    /// CreateObject and CreateEntity pass the whole data array, not this stream's position, to
    /// ReadFromBytes.
    /// </summary>
    private PelvoLix.Zaldezo.ObjectType ReadObjectType(byte[] data, out PelvoLix.Zaldezo.ClassDefinition classDefinition) {
        BitStream stream;
        int typeCode;
        // Starts as Unknown and is overwritten by ResolveObjectType's result, so this initial
        // value is never what the caller receives.
        PelvoLix.Zaldezo.ObjectType type = PelvoLix.Zaldezo.ObjectType.Unknown;
        // Assigned null before any read takes place. ResolveObjectType sets it again, and it stays
        // null except for the two registered types.
        classDefinition = null;
        stream = new BitStream(data);
        // The value read here is discarded. The call only advances the stream so that the type
        // code is read from the right bit position.
        stream.ReadCompactInt32();
        // R24 and R27 files have one more value, read with ReadVarUInt64, before the type code,
        // and it is skipped as well. ReadTypeCode makes the same R24/R27 test again to choose how
        // the code is encoded. The two tests must stay in step, or the type code is read from the
        // wrong position or in the wrong form.
        if (((this.drawing.GetCore().dwgGetFileFormatVersion() == PelvoLix.Zaldezo.FileVersion.R24) 
                    || (this.drawing.GetCore().dwgGetFileFormatVersion() == PelvoLix.Zaldezo.FileVersion.R27))) {
            stream.ReadVarUInt64();
        }
        // ReadTypeCode must run after the skips above; if it ran earlier, it would read a skipped
        // value as the type code.
        typeCode = this.ReadTypeCode(stream);
        type = this.ResolveObjectType(typeCode, out classDefinition);
        return type;
    }
    
    /// <summary>
    /// Maps a numeric type code to an ObjectType. Codes of 500 and up index the drawing's class
    /// definitions, counting from 500, and resolve by class name, falling back to RegisteredEntity
    /// or RegisteredObject; lower codes go through the RecordCode table. classDefinition is set
    /// only for the two registered fallbacks. The method is public and takes no stream, so a code
    /// read anywhere else can be resolved the same way.
    /// </summary>
    public PelvoLix.Zaldezo.ObjectType ResolveObjectType(int typeCode, out PelvoLix.Zaldezo.ClassDefinition classDefinition) {
        PelvoLix.Zaldezo.ObjectType type = PelvoLix.Zaldezo.ObjectType.Unknown;
        classDefinition = null;
        // typeCode > 499 means the code is 500 or more. The definition index is the code minus
        // 500, so code 500 picks Definitions[0] and code 503 picks Definitions[3].
        if ((typeCode > 499)) {
            PelvoLix.Zaldezo.ClassDefinition definition = this.drawing.GetCore().dwgGetDrawingClasses().Definitions[(typeCode - 500)];
            // When the class name matches one of the names in GetObjectTypeFromClassName, the
            // result is that built-in type and classDefinition stays null, because the
            // constructors for those types take only the drawing.
            type = this.GetObjectTypeFromClassName(definition.ClassName);
            if ((type == PelvoLix.Zaldezo.ObjectType.Unknown)) {
                // Names that are not in that table are split by ClassId: 498 selects
                // RegisteredEntity and any other value selects RegisteredObject. For example, a
                // definition with ClassId 498 and an unlisted name becomes a RegisteredEntity,
                // which CreateObject passes on to CreateEntity.
                if ((definition.ClassId == 498)) {
                    type = PelvoLix.Zaldezo.ObjectType.RegisteredEntity;
                }
                else {
                    type = PelvoLix.Zaldezo.ObjectType.RegisteredObject;
                }
                // The definition is passed out only for the two registered fallbacks, because only
                // the RegisteredObject and RegisteredEntity constructors read AppName and
                // ClassName from it. Those branches rely on it being non-null, and this assignment
                // guarantees that for every code that resolves to them.
                classDefinition = definition;
            }
        }
        else {
            // Codes below 500, including negative ones, go through the RecordCode table, which
            // returns Unknown for any code it does not list.
            type = this.GetObjectTypeFromCode(typeCode);
        }
        return type;
    }
    
    /// <summary>
    /// Builds the instance for a resolved type and fills it from data. Non-entity types are
    /// constructed here with the drawing; every other type, including each entity type, falls
    /// through to CreateEntity, which constructs and reads it. Afterwards, non-entities are read
    /// here, and a TextStyle marked as a shape file is replaced by a Shapefile that wraps it. Every
    /// type ResolveObjectType can return other than Unknown has a branch either here or in
    /// CreateEntity.
    /// </summary>
    private PelvoLix.Zaldezo.DrawingObject CreateObject(byte[] data, PelvoLix.Zaldezo.ObjectType type, PelvoLix.Zaldezo.ClassDefinition classDefinition) {
        PelvoLix.Zaldezo.DrawingObject result = null;
        // Each branch tests one distinct ObjectType value and the chain stops at the first match,
        // so the order of the branches affects only how many comparisons run, not the result.
        if ((type == PelvoLix.Zaldezo.ObjectType.Linetype)) {
            result = new PelvoLix.Zaldezo.Linetype(this.drawing);
        }
        else {
            if ((type == PelvoLix.Zaldezo.ObjectType.TextStyle)) {
                result = new PelvoLix.Zaldezo.TextStyle(this.drawing);
            }
            else {
                if ((type == PelvoLix.Zaldezo.ObjectType.Dictionary)) {
                    result = new PelvoLix.Zaldezo.Dictionary(this.drawing);
                }
                else {
                    if ((type == PelvoLix.Zaldezo.ObjectType.Layer)) {
                        result = new PelvoLix.Zaldezo.Layer(this.drawing);
                    }
                    else {
                        if ((type == PelvoLix.Zaldezo.ObjectType.DictionaryWithDefault)) {
                            result = new PelvoLix.Zaldezo.DictionaryWithDefault(this.drawing);
                        }
                        else {
                            if ((type == PelvoLix.Zaldezo.ObjectType.XRecord)) {
                                result = new PelvoLix.Zaldezo.XRecord(this.drawing);
                            }
                            else {
                                if ((type == PelvoLix.Zaldezo.ObjectType.RegisteredApp)) {
                                    result = new PelvoLix.Zaldezo.RegisteredApp(this.drawing);
                                }
                                else {
                                    if ((type == PelvoLix.Zaldezo.ObjectType.PlaceHolder)) {
                                        result = new PelvoLix.Zaldezo.PlaceHolder(this.drawing);
                                    }
                                    else {
                                        if ((type == PelvoLix.Zaldezo.ObjectType.DictionaryVar)) {
                                            result = new PelvoLix.Zaldezo.DictionaryVar(this.drawing);
                                        }
                                        else {
                                            if ((type == PelvoLix.Zaldezo.ObjectType.ProxyObject)) {
                                                result = new PelvoLix.Zaldezo.ProxyObject(this.drawing);
                                            }
                                            else {
                                                if ((type == PelvoLix.Zaldezo.ObjectType.RegisteredObject)) {
                                                    // classDefinition is non-null here because
                                                    // ResolveObjectType sets it exactly when it returns
                                                    // RegisteredObject. The object receives the
                                                    // definition's AppName and ClassName along with the
                                                    // drawing.
                                                    result = new PelvoLix.Zaldezo.RegisteredObject(classDefinition.AppName, classDefinition.ClassName, this.drawing);
                                                }
                                                else {
                                                    if ((type == PelvoLix.Zaldezo.ObjectType.PlotSettings)) {
                                                        result = new PelvoLix.Zaldezo.PlotSettings(this.drawing);
                                                    }
                                                    else {
                                                        if ((type == PelvoLix.Zaldezo.ObjectType.Layout)) {
                                                            result = new PelvoLix.Zaldezo.Layout(this.drawing);
                                                        }
                                                        else {
                                                            if ((type == PelvoLix.Zaldezo.ObjectType.Block)) {
                                                                result = new PelvoLix.Zaldezo.Block(this.drawing);
                                                            }
                                                            else {
                                                                if ((type == PelvoLix.Zaldezo.ObjectType.DbColor)) {
                                                                    result = new ColorDrawingObject(this.drawing);
                                                                }
                                                                else {
                                                                    if ((type == PelvoLix.Zaldezo.ObjectType.MLineStyle)) {
                                                                        result = new PelvoLix.Zaldezo.MLineStyle(this.drawing);
                                                                    }
                                                                    else {
                                                                        if ((type == PelvoLix.Zaldezo.ObjectType.DimStyle)) {
                                                                            result = new PelvoLix.Zaldezo.DimStyle(this.drawing);
                                                                        }
                                                                        else {
                                                                            if ((type == PelvoLix.Zaldezo.ObjectType.RasterImageDef)) {
                                                                                result = new PelvoLix.Zaldezo.RasterImageDef(this.drawing);
                                                                            }
                                                                            else {
                                                                                if ((type == PelvoLix.Zaldezo.ObjectType.Group)) {
                                                                                    result = new PelvoLix.Zaldezo.Group(this.drawing);
                                                                                }
                                                                                else {
                                                                                    if ((type == PelvoLix.Zaldezo.ObjectType.Viewport)) {
                                                                                        result = new PelvoLix.Zaldezo.Viewport(this.drawing);
                                                                                    }
                                                                                    else {
                                                                                        if ((type == PelvoLix.Zaldezo.ObjectType.View)) {
                                                                                            result = new PelvoLix.Zaldezo.View(this.drawing);
                                                                                        }
                                                                                        else {
                                                                                            if ((type == PelvoLix.Zaldezo.ObjectType.UCS)) {
                                                                                                result = new PelvoLix.Zaldezo.UCS(this.drawing);
                                                                                            }
                                                                                            else {
                                                                                                // Any type without a branch above is passed on here,
                                                                                                // so this call covers every entity type, including
                                                                                                // RegisteredEntity. The instance that comes back has
                                                                                                // already been read from data by CreateEntity.
                                                                                                result = this.CreateEntity(data, type, classDefinition);
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // When IsEntity is true, the instance is not read again, because CreateEntity has already
        // called ReadFromBytes on every instance it builds. Instances built in the branches above
        // are read here, when their IsEntity is false, with the drawing's file format version.
        if ((result.IsEntity == false)) {
            result.ReadFromBytes(data, this.drawing.GetCore().dwgGetFileFormatVersion());
        }
        // This check runs after ReadFromBytes, so GetIsShapeFile is asked of a TextStyle that has
        // already read its data. The cast happens only when ObjectType reports TextStyle.
        if (((result.ObjectType == PelvoLix.Zaldezo.ObjectType.TextStyle) 
                    && (((PelvoLix.Zaldezo.TextStyle)(result)).GetIsShapeFile() == true))) {
            // The parsed TextStyle is passed to the Shapefile constructor and the Shapefile
            // becomes the result, so callers and the cache receive the Shapefile rather than the
            // TextStyle.
            result = new PelvoLix.Zaldezo.Shapefile(((PelvoLix.Zaldezo.TextStyle)(result)));
        }
        return result;
    }
    
    /// <summary>
    /// Constructs the entity for a resolved type and reads data into it with the drawing's file
    /// format version. It is called directly by GetEntity and GetEntityOfType, and as the
    /// fall-through of CreateObject. Each branch constructs one type with the drawing;
    /// RegisteredEntity also takes the AppName and ClassName of the class definition. The read at
    /// the end runs for whichever branch matched.
    /// </summary>
    private PelvoLix.Zaldezo.DrawingEntity CreateEntity(byte[] data, PelvoLix.Zaldezo.ObjectType type, PelvoLix.Zaldezo.ClassDefinition classDefinition) {
        PelvoLix.Zaldezo.DrawingEntity result = null;
        // Branches test distinct ObjectType values one at a time. The chain has no final else, so
        // a type with no branch here leaves result at its initial null.
        if ((type == PelvoLix.Zaldezo.ObjectType.Line)) {
            result = new PelvoLix.Zaldezo.Line(this.drawing);
        }
        else {
            if ((type == PelvoLix.Zaldezo.ObjectType.BlockReference)) {
                result = new PelvoLix.Zaldezo.BlockReference(this.drawing);
            }
            else {
                if ((type == PelvoLix.Zaldezo.ObjectType.Circle)) {
                    result = new PelvoLix.Zaldezo.Circle(this.drawing);
                }
                else {
                    if ((type == PelvoLix.Zaldezo.ObjectType.Arc)) {
                        result = new PelvoLix.Zaldezo.Arc(this.drawing);
                    }
                    else {
                        if ((type == PelvoLix.Zaldezo.ObjectType.RegisteredEntity)) {
                            // classDefinition is non-null for this type because ResolveObjectType
                            // assigns it whenever it returns RegisteredEntity, which happens for
                            // class definitions with ClassId 498 and a name that is not in the
                            // class-name table.
                            result = new PelvoLix.Zaldezo.RegisteredEntity(classDefinition.AppName, classDefinition.ClassName, this.drawing);
                        }
                        else {
                            if ((type == PelvoLix.Zaldezo.ObjectType.Ellipse)) {
                                result = new PelvoLix.Zaldezo.Ellipse(this.drawing);
                            }
                            else {
                                if ((type == PelvoLix.Zaldezo.ObjectType.LightweightPolyline)) {
                                    result = new PelvoLix.Zaldezo.LightweightPolyline(this.drawing);
                                }
                                else {
                                    if ((type == PelvoLix.Zaldezo.ObjectType.Polyline2d)) {
                                        result = new PelvoLix.Zaldezo.Polyline2d(this.drawing);
                                    }
                                    else {
                                        if ((type == PelvoLix.Zaldezo.ObjectType.Vertex2d)) {
                                            result = new PelvoLix.Zaldezo.Vertex2d(this.drawing);
                                        }
                                        else {
                                            if ((type == PelvoLix.Zaldezo.ObjectType.Polyline3d)) {
                                                result = new PelvoLix.Zaldezo.Polyline3d(this.drawing);
                                            }
                                            else {
                                                if ((type == PelvoLix.Zaldezo.ObjectType.Vertex3d)) {
                                                    result = new PelvoLix.Zaldezo.Vertex3d(this.drawing);
                                                }
                                                else {
                                                    if ((type == PelvoLix.Zaldezo.ObjectType.Solid)) {
                                                        result = new PelvoLix.Zaldezo.Solid(this.drawing);
                                                    }
                                                    else {
                                                        if ((type == PelvoLix.Zaldezo.ObjectType.Face3d)) {
                                                            result = new PelvoLix.Zaldezo.Face3d(this.drawing);
                                                        }
                                                        else {
                                                            if ((type == PelvoLix.Zaldezo.ObjectType.Text)) {
                                                                result = new PelvoLix.Zaldezo.Text(this.drawing);
                                                            }
                                                            else {
                                                                if ((type == PelvoLix.Zaldezo.ObjectType.MText)) {
                                                                    result = new PelvoLix.Zaldezo.MText(this.drawing);
                                                                }
                                                                else {
                                                                    if ((type == PelvoLix.Zaldezo.ObjectType.AttributeDefinition)) {
                                                                        result = new PelvoLix.Zaldezo.AttributeDefinition(this.drawing);
                                                                    }
                                                                    else {
                                                                        if ((type == PelvoLix.Zaldezo.ObjectType.Attribute)) {
                                                                            result = new PelvoLix.Zaldezo.Attribute(this.drawing);
                                                                        }
                                                                        else {
                                                                            if ((type == PelvoLix.Zaldezo.ObjectType.MLine)) {
                                                                                result = new PelvoLix.Zaldezo.MLine(this.drawing);
                                                                            }
                                                                            else {
                                                                                if ((type == PelvoLix.Zaldezo.ObjectType.OrdinateDimension)) {
                                                                                    result = new PelvoLix.Zaldezo.OrdinateDimension(this.drawing);
                                                                                }
                                                                                else {
                                                                                    if ((type == PelvoLix.Zaldezo.ObjectType.RotatedDimension)) {
                                                                                        result = new PelvoLix.Zaldezo.RotatedDimension(this.drawing);
                                                                                    }
                                                                                    else {
                                                                                        if ((type == PelvoLix.Zaldezo.ObjectType.AlignedDimension)) {
                                                                                            result = new PelvoLix.Zaldezo.AlignedDimension(this.drawing);
                                                                                        }
                                                                                        else {
                                                                                            if ((type == PelvoLix.Zaldezo.ObjectType.ThreePointAngularDimension)) {
                                                                                                result = new PelvoLix.Zaldezo.ThreePointAngularDimension(this.drawing);
                                                                                            }
                                                                                            else {
                                                                                                if ((type == PelvoLix.Zaldezo.ObjectType.TwoLineAngularDimension)) {
                                                                                                    result = new PelvoLix.Zaldezo.TwoLineAngularDimension(this.drawing);
                                                                                                }
                                                                                                else {
                                                                                                    if ((type == PelvoLix.Zaldezo.ObjectType.RadialDimension)) {
                                                                                                        result = new PelvoLix.Zaldezo.RadialDimension(this.drawing);
                                                                                                    }
                                                                                                    else {
                                                                                                        if ((type == PelvoLix.Zaldezo.ObjectType.DiametricDimension)) {
                                                                                                            result = new PelvoLix.Zaldezo.DiametricDimension(this.drawing);
                                                                                                        }
                                                                                                        else {
                                                                                                            if ((type == PelvoLix.Zaldezo.ObjectType.JoggedDimension)) {
                                                                                                                // JoggedDimension and ArcDimension, like RasterImage
                                                                                                                // below, can be reached only through class names in
                                                                                                                // GetObjectTypeFromClassName, not through the
                                                                                                                // RecordCode table.
                                                                                                                result = new PelvoLix.Zaldezo.JoggedDimension(this.drawing);
                                                                                                            }
                                                                                                            else {
                                                                                                                if ((type == PelvoLix.Zaldezo.ObjectType.ArcDimension)) {
                                                                                                                    result = new PelvoLix.Zaldezo.ArcDimension(this.drawing);
                                                                                                                }
                                                                                                                else {
                                                                                                                    if ((type == PelvoLix.Zaldezo.ObjectType.Leader)) {
                                                                                                                        result = new PelvoLix.Zaldezo.Leader(this.drawing);
                                                                                                                    }
                                                                                                                    else {
                                                                                                                        if ((type == PelvoLix.Zaldezo.ObjectType.Tolerance)) {
                                                                                                                            result = new PelvoLix.Zaldezo.Tolerance(this.drawing);
                                                                                                                        }
                                                                                                                        else {
                                                                                                                            if ((type == PelvoLix.Zaldezo.ObjectType.RasterImage)) {
                                                                                                                                result = new PelvoLix.Zaldezo.RasterImage(this.drawing);
                                                                                                                            }
                                                                                                                            else {
                                                                                                                                if ((type == PelvoLix.Zaldezo.ObjectType.PolyfaceMeshVertex)) {
                                                                                                                                    result = new PelvoLix.Zaldezo.PolyfaceMeshVertex(this.drawing);
                                                                                                                                }
                                                                                                                                else {
                                                                                                                                    if ((type == PelvoLix.Zaldezo.ObjectType.FaceRecord)) {
                                                                                                                                        result = new PelvoLix.Zaldezo.FaceRecord(this.drawing);
                                                                                                                                    }
                                                                                                                                    else {
                                                                                                                                        if ((type == PelvoLix.Zaldezo.ObjectType.PolyfaceMesh)) {
                                                                                                                                            result = new PelvoLix.Zaldezo.PolyfaceMesh(this.drawing);
                                                                                                                                        }
                                                                                                                                        else {
                                                                                                                                            if ((type == PelvoLix.Zaldezo.ObjectType.PolygonMeshVertex)) {
                                                                                                                                                result = new PelvoLix.Zaldezo.PolygonMeshVertex(this.drawing);
                                                                                                                                            }
                                                                                                                                            else {
                                                                                                                                                if ((type == PelvoLix.Zaldezo.ObjectType.PolygonMesh)) {
                                                                                                                                                    result = new PelvoLix.Zaldezo.PolygonMesh(this.drawing);
                                                                                                                                                }
                                                                                                                                                else {
                                                                                                                                                    if ((type == PelvoLix.Zaldezo.ObjectType.Point)) {
                                                                                                                                                        result = new PelvoLix.Zaldezo.Point(this.drawing);
                                                                                                                                                    }
                                                                                                                                                    else {
                                                                                                                                                        if ((type == PelvoLix.Zaldezo.ObjectType.Ray)) {
                                                                                                                                                            result = new PelvoLix.Zaldezo.Ray(this.drawing);
                                                                                                                                                        }
                                                                                                                                                        else {
                                                                                                                                                            if ((type == PelvoLix.Zaldezo.ObjectType.XLine)) {
                                                                                                                                                                result = new PelvoLix.Zaldezo.XLine(this.drawing);
                                                                                                                                                            }
                                                                                                                                                            else {
                                                                                                                                                                if ((type == PelvoLix.Zaldezo.ObjectType.Trace)) {
                                                                                                                                                                    result = new PelvoLix.Zaldezo.Trace(this.drawing);
                                                                                                                                                                }
                                                                                                                                                                else {
                                                                                                                                                                    if ((type == PelvoLix.Zaldezo.ObjectType.Shape)) {
                                                                                                                                                                        result = new PelvoLix.Zaldezo.Shape(this.drawing);
                                                                                                                                                                    }
                                                                                                                                                                    else {
                                                                                                                                                                        if ((type == PelvoLix.Zaldezo.ObjectType.MInsertBlockReference)) {
                                                                                                                                                                            result = new PelvoLix.Zaldezo.MInsertBlockReference(this.drawing);
                                                                                                                                                                        }
                                                                                                                                                                        else {
                                                                                                                                                                            if ((type == PelvoLix.Zaldezo.ObjectType.PsViewport)) {
                                                                                                                                                                                // PsViewport is the entity resolved from
                                                                                                                                                                                // RecordCode.Viewport. It is distinct from the
                                                                                                                                                                                // Viewport object that CreateObject builds for
                                                                                                                                                                                // RecordCode.VPort.
                                                                                                                                                                                result = new PelvoLix.Zaldezo.PsViewport(this.drawing);
                                                                                                                                                                            }
                                                                                                                                                                            else {
                                                                                                                                                                                if ((type == PelvoLix.Zaldezo.ObjectType.Hatch)) {
                                                                                                                                                                                    result = new PelvoLix.Zaldezo.Hatch(this.drawing);
                                                                                                                                                                                }
                                                                                                                                                                                else {
                                                                                                                                                                                    if ((type == PelvoLix.Zaldezo.ObjectType.Spline)) {
                                                                                                                                                                                        result = new PelvoLix.Zaldezo.Spline(this.drawing);
                                                                                                                                                                                    }
                                                                                                                                                                                }
                                                                                                                                                                            }
                                                                                                                                                                        }
                                                                                                                                                                    }
                                                                                                                                                                }
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // The single read point for every entity built here, which is why CreateObject skips its
        // own read for entities. The version is taken from the core at call time and passed to
        // ReadFromBytes together with the whole data array.
        result.ReadFromBytes(data, this.drawing.GetCore().dwgGetFileFormatVersion());
        return result;
    }
    
    /// <summary>
    /// Maps a type code below 500 to an ObjectType by comparing it with RecordCode values one at a
    /// time. Codes that are not listed give Unknown, which the loaders turn into
    /// UnknownObjectTypeException. Several names differ between the two enums: for example, LType
    /// gives Linetype, Insert gives BlockReference and DimensionLinear gives RotatedDimension. This
    /// table is therefore the place where the two namings are matched.
    /// </summary>
    private PelvoLix.Zaldezo.ObjectType GetObjectTypeFromCode(int typeCode) {
        RecordCode code;
        PelvoLix.Zaldezo.ObjectType type = PelvoLix.Zaldezo.ObjectType.Unknown;
        // Casting an int to an enum in C# does not fail for undefined values, so a code that
        // matches no RecordCode member falls through every comparison and leaves type as Unknown.
        code = ((RecordCode)(typeCode));
        if ((code == RecordCode.LType)) {
            type = PelvoLix.Zaldezo.ObjectType.Linetype;
        }
        else {
            if ((code == RecordCode.Style)) {
                type = PelvoLix.Zaldezo.ObjectType.TextStyle;
            }
            else {
                if ((code == RecordCode.Dictionary)) {
                    type = PelvoLix.Zaldezo.ObjectType.Dictionary;
                }
                else {
                    if ((code == RecordCode.Layer)) {
                        type = PelvoLix.Zaldezo.ObjectType.Layer;
                    }
                    else {
                        if ((code == RecordCode.XRecord)) {
                            type = PelvoLix.Zaldezo.ObjectType.XRecord;
                        }
                        else {
                            if ((code == RecordCode.AppId)) {
                                // AppId records resolve to RegisteredApp, a non-entity built in
                                // CreateObject, as does RecordCode.Proxy below, which resolves to
                                // ProxyObject.
                                type = PelvoLix.Zaldezo.ObjectType.RegisteredApp;
                            }
                            else {
                                if ((code == RecordCode.PlaceHolder)) {
                                    type = PelvoLix.Zaldezo.ObjectType.PlaceHolder;
                                }
                                else {
                                    if ((code == RecordCode.Proxy)) {
                                        type = PelvoLix.Zaldezo.ObjectType.ProxyObject;
                                    }
                                    else {
                                        if ((code == RecordCode.Layout)) {
                                            type = PelvoLix.Zaldezo.ObjectType.Layout;
                                        }
                                        else {
                                            if ((code == RecordCode.BlockHeader)) {
                                                // BlockHeader resolves to Block, which CreateObject
                                                // builds, whereas Insert below resolves to
                                                // BlockReference, which CreateEntity builds.
                                                type = PelvoLix.Zaldezo.ObjectType.Block;
                                            }
                                            else {
                                                if ((code == RecordCode.Line)) {
                                                    type = PelvoLix.Zaldezo.ObjectType.Line;
                                                }
                                                else {
                                                    if ((code == RecordCode.Insert)) {
                                                        type = PelvoLix.Zaldezo.ObjectType.BlockReference;
                                                    }
                                                    else {
                                                        if ((code == RecordCode.Circle)) {
                                                            type = PelvoLix.Zaldezo.ObjectType.Circle;
                                                        }
                                                        else {
                                                            if ((code == RecordCode.Arc)) {
                                                                type = PelvoLix.Zaldezo.ObjectType.Arc;
                                                            }
                                                            else {
                                                                if ((code == RecordCode.Ellipse)) {
                                                                    type = PelvoLix.Zaldezo.ObjectType.Ellipse;
                                                                }
                                                                else {
                                                                    if ((code == RecordCode.LwPolyline)) {
                                                                        type = PelvoLix.Zaldezo.ObjectType.LightweightPolyline;
                                                                    }
                                                                    else {
                                                                        if ((code == RecordCode.Polyline2d)) {
                                                                            type = PelvoLix.Zaldezo.ObjectType.Polyline2d;
                                                                        }
                                                                        else {
                                                                            if ((code == RecordCode.Vertex2d)) {
                                                                                type = PelvoLix.Zaldezo.ObjectType.Vertex2d;
                                                                            }
                                                                            else {
                                                                                if ((code == RecordCode.Polyline3d)) {
                                                                                    type = PelvoLix.Zaldezo.ObjectType.Polyline3d;
                                                                                }
                                                                                else {
                                                                                    if ((code == RecordCode.Vertex3d)) {
                                                                                        type = PelvoLix.Zaldezo.ObjectType.Vertex3d;
                                                                                    }
                                                                                    else {
                                                                                        if ((code == RecordCode.Solid)) {
                                                                                            type = PelvoLix.Zaldezo.ObjectType.Solid;
                                                                                        }
                                                                                        else {
                                                                                            if ((code == RecordCode.Face3d)) {
                                                                                                type = PelvoLix.Zaldezo.ObjectType.Face3d;
                                                                                            }
                                                                                            else {
                                                                                                if ((code == RecordCode.Text)) {
                                                                                                    type = PelvoLix.Zaldezo.ObjectType.Text;
                                                                                                }
                                                                                                else {
                                                                                                    if ((code == RecordCode.MText)) {
                                                                                                        type = PelvoLix.Zaldezo.ObjectType.MText;
                                                                                                    }
                                                                                                    else {
                                                                                                        if ((code == RecordCode.AttDef)) {
                                                                                                            type = PelvoLix.Zaldezo.ObjectType.AttributeDefinition;
                                                                                                        }
                                                                                                        else {
                                                                                                            if ((code == RecordCode.Attrib)) {
                                                                                                                type = PelvoLix.Zaldezo.ObjectType.Attribute;
                                                                                                            }
                                                                                                            else {
                                                                                                                if ((code == RecordCode.MLineStyle)) {
                                                                                                                    type = PelvoLix.Zaldezo.ObjectType.MLineStyle;
                                                                                                                }
                                                                                                                else {
                                                                                                                    if ((code == RecordCode.MLine)) {
                                                                                                                        type = PelvoLix.Zaldezo.ObjectType.MLine;
                                                                                                                    }
                                                                                                                    else {
                                                                                                                        if ((code == RecordCode.DimStyle)) {
                                                                                                                            type = PelvoLix.Zaldezo.ObjectType.DimStyle;
                                                                                                                        }
                                                                                                                        else {
                                                                                                                            if ((code == RecordCode.DimensionOrdinate)) {
                                                                                                                                type = PelvoLix.Zaldezo.ObjectType.OrdinateDimension;
                                                                                                                            }
                                                                                                                            else {
                                                                                                                                if ((code == RecordCode.DimensionLinear)) {
                                                                                                                                    // DimensionLinear resolves to RotatedDimension; this
                                                                                                                                    // table has no separate linear dimension type.
                                                                                                                                    type = PelvoLix.Zaldezo.ObjectType.RotatedDimension;
                                                                                                                                }
                                                                                                                                else {
                                                                                                                                    if ((code == RecordCode.DimensionAligned)) {
                                                                                                                                        type = PelvoLix.Zaldezo.ObjectType.AlignedDimension;
                                                                                                                                    }
                                                                                                                                    else {
                                                                                                                                        if ((code == RecordCode.DimensionAngular3Pt)) {
                                                                                                                                            type = PelvoLix.Zaldezo.ObjectType.ThreePointAngularDimension;
                                                                                                                                        }
                                                                                                                                        else {
                                                                                                                                            if ((code == RecordCode.DimensionAngular2Line)) {
                                                                                                                                                type = PelvoLix.Zaldezo.ObjectType.TwoLineAngularDimension;
                                                                                                                                            }
                                                                                                                                            else {
                                                                                                                                                if ((code == RecordCode.DimensionRadius)) {
                                                                                                                                                    type = PelvoLix.Zaldezo.ObjectType.RadialDimension;
                                                                                                                                                }
                                                                                                                                                else {
                                                                                                                                                    if ((code == RecordCode.DimensionDiameter)) {
                                                                                                                                                        type = PelvoLix.Zaldezo.ObjectType.DiametricDimension;
                                                                                                                                                    }
                                                                                                                                                    else {
                                                                                                                                                        if ((code == RecordCode.Leader)) {
                                                                                                                                                            type = PelvoLix.Zaldezo.ObjectType.Leader;
                                                                                                                                                        }
                                                                                                                                                        else {
                                                                                                                                                            if ((code == RecordCode.Tolerance)) {
                                                                                                                                                                type = PelvoLix.Zaldezo.ObjectType.Tolerance;
                                                                                                                                                            }
                                                                                                                                                            else {
                                                                                                                                                                if ((code == RecordCode.VertexPFace)) {
                                                                                                                                                                    type = PelvoLix.Zaldezo.ObjectType.PolyfaceMeshVertex;
                                                                                                                                                                }
                                                                                                                                                                else {
                                                                                                                                                                    if ((code == RecordCode.VertexPFaceFace)) {
                                                                                                                                                                        // VertexPFaceFace resolves to FaceRecord, while
                                                                                                                                                                        // VertexPFace above resolves to PolyfaceMeshVertex,
                                                                                                                                                                        // so these two polyface codes produce different
                                                                                                                                                                        // entity types.
                                                                                                                                                                        type = PelvoLix.Zaldezo.ObjectType.FaceRecord;
                                                                                                                                                                    }
                                                                                                                                                                    else {
                                                                                                                                                                        if ((code == RecordCode.PolylinePFace)) {
                                                                                                                                                                            type = PelvoLix.Zaldezo.ObjectType.PolyfaceMesh;
                                                                                                                                                                        }
                                                                                                                                                                        else {
                                                                                                                                                                            if ((code == RecordCode.VertexMesh)) {
                                                                                                                                                                                type = PelvoLix.Zaldezo.ObjectType.PolygonMeshVertex;
                                                                                                                                                                            }
                                                                                                                                                                            else {
                                                                                                                                                                                if ((code == RecordCode.PolylineMesh)) {
                                                                                                                                                                                    type = PelvoLix.Zaldezo.ObjectType.PolygonMesh;
                                                                                                                                                                                }
                                                                                                                                                                                else {
                                                                                                                                                                                    if ((code == RecordCode.Point)) {
                                                                                                                                                                                        type = PelvoLix.Zaldezo.ObjectType.Point;
                                                                                                                                                                                    }
                                                                                                                                                                                    else {
                                                                                                                                                                                        if ((code == RecordCode.Ray)) {
                                                                                                                                                                                            type = PelvoLix.Zaldezo.ObjectType.Ray;
                                                                                                                                                                                        }
                                                                                                                                                                                        else {
                                                                                                                                                                                            if ((code == RecordCode.XLine)) {
                                                                                                                                                                                                type = PelvoLix.Zaldezo.ObjectType.XLine;
                                                                                                                                                                                            }
                                                                                                                                                                                            else {
                                                                                                                                                                                                if ((code == RecordCode.Trace)) {
                                                                                                                                                                                                    type = PelvoLix.Zaldezo.ObjectType.Trace;
                                                                                                                                                                                                }
                                                                                                                                                                                                else {
                                                                                                                                                                                                    if ((code == RecordCode.Shape)) {
                                                                                                                                                                                                        type = PelvoLix.Zaldezo.ObjectType.Shape;
                                                                                                                                                                                                    }
                                                                                                                                                                                                    else {
                                                                                                                                                                                                        if ((code == RecordCode.MInsert)) {
                                                                                                                                                                                                            type = PelvoLix.Zaldezo.ObjectType.MInsertBlockReference;
                                                                                                                                                                                                        }
                                                                                                                                                                                                        else {
                                                                                                                                                                                                            if ((code == RecordCode.Group)) {
                                                                                                                                                                                                                type = PelvoLix.Zaldezo.ObjectType.Group;
                                                                                                                                                                                                            }
                                                                                                                                                                                                            else {
                                                                                                                                                                                                                if ((code == RecordCode.VPort)) {
                                                                                                                                                                                                                    // VPort resolves to Viewport, a non-entity built in
                                                                                                                                                                                                                    // CreateObject, while RecordCode.Viewport further
                                                                                                                                                                                                                    // down resolves to PsViewport, an entity built in
                                                                                                                                                                                                                    // CreateEntity. Swapping the two would send the
                                                                                                                                                                                                                    // bytes to the wrong constructor.
                                                                                                                                                                                                                    type = PelvoLix.Zaldezo.ObjectType.Viewport;
                                                                                                                                                                                                                }
                                                                                                                                                                                                                else {
                                                                                                                                                                                                                    if ((code == RecordCode.View)) {
                                                                                                                                                                                                                        type = PelvoLix.Zaldezo.ObjectType.View;
                                                                                                                                                                                                                    }
                                                                                                                                                                                                                    else {
                                                                                                                                                                                                                        if ((code == RecordCode.Ucs)) {
                                                                                                                                                                                                                            type = PelvoLix.Zaldezo.ObjectType.UCS;
                                                                                                                                                                                                                        }
                                                                                                                                                                                                                        else {
                                                                                                                                                                                                                            if ((code == RecordCode.Viewport)) {
                                                                                                                                                                                                                                type = PelvoLix.Zaldezo.ObjectType.PsViewport;
                                                                                                                                                                                                                            }
                                                                                                                                                                                                                            else {
                                                                                                                                                                                                                                if ((code == RecordCode.Hatch)) {
                                                                                                                                                                                                                                    type = PelvoLix.Zaldezo.ObjectType.Hatch;
                                                                                                                                                                                                                                }
                                                                                                                                                                                                                                else {
                                                                                                                                                                                                                                    if ((code == RecordCode.Spline)) {
                                                                                                                                                                                                                                        type = PelvoLix.Zaldezo.ObjectType.Spline;
                                                                                                                                                                                                                                    }
                                                                                                                                                                                                                                }
                                                                                                                                                                                                                            }
                                                                                                                                                                                                                        }
                                                                                                                                                                                                                    }
                                                                                                                                                                                                                }
                                                                                                                                                                                                            }
                                                                                                                                                                                                        }
                                                                                                                                                                                                    }
                                                                                                                                                                                                }
                                                                                                                                                                                            }
                                                                                                                                                                                        }
                                                                                                                                                                                    }
                                                                                                                                                                                }
                                                                                                                                                                            }
                                                                                                                                                                        }
                                                                                                                                                                    }
                                                                                                                                                                }
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return type;
    }
    
    /// <summary>
    /// Maps a class definition's name to a built-in ObjectType by comparing it with names fetched
    /// from StringLookup; C# string == is an ordinal, case-sensitive comparison. A match returns
    /// that type, and anything else returns Unknown, which ResolveObjectType turns into
    /// RegisteredEntity or RegisteredObject. The names are looked up again on every call rather
    /// than stored.
    /// </summary>
    private PelvoLix.Zaldezo.ObjectType GetObjectTypeFromClassName(string className) {
        PelvoLix.Zaldezo.ObjectType type = PelvoLix.Zaldezo.ObjectType.Unknown;
        // DictionaryWithDefault, DictionaryVar, PlotSettings and DbColor have no RecordCode entry,
        // so a class definition is the only way the loader produces them.
        if ((className == StringLookup.GetString(-704702024))) {
            type = PelvoLix.Zaldezo.ObjectType.DictionaryWithDefault;
        }
        else {
            // XRecord, PlaceHolder and Layout can also come from the RecordCode table, so those
            // three types can be resolved by either route.
            if ((className == StringLookup.GetString(-704702056))) {
                type = PelvoLix.Zaldezo.ObjectType.XRecord;
            }
            else {
                if ((className == StringLookup.GetString(-704702070))) {
                    type = PelvoLix.Zaldezo.ObjectType.PlaceHolder;
                }
                else {
                    if ((className == StringLookup.GetString(-704702096))) {
                        type = PelvoLix.Zaldezo.ObjectType.DictionaryVar;
                    }
                    else {
                        if ((className == StringLookup.GetString(-704702120))) {
                            type = PelvoLix.Zaldezo.ObjectType.PlotSettings;
                        }
                        else {
                            if ((className == StringLookup.GetString(-704702143))) {
                                type = PelvoLix.Zaldezo.ObjectType.Layout;
                            }
                            else {
                                if ((className == StringLookup.GetString(-704702160))) {
                                    type = PelvoLix.Zaldezo.ObjectType.DbColor;
                                }
                                else {
                                    if ((className == StringLookup.GetString(-704702176))) {
                                        type = PelvoLix.Zaldezo.ObjectType.JoggedDimension;
                                    }
                                    else {
                                        if ((className == StringLookup.GetString(-704702207))) {
                                            type = PelvoLix.Zaldezo.ObjectType.ArcDimension;
                                        }
                                        else {
                                            if ((className == StringLookup.GetString(-704702738))) {
                                                // RasterImageDef resolves to a non-entity built in
                                                // CreateObject, while RasterImage just below
                                                // resolves to an entity built in CreateEntity.
                                                type = PelvoLix.Zaldezo.ObjectType.RasterImageDef;
                                            }
                                            else {
                                                if ((className == StringLookup.GetString(-704702767))) {
                                                    type = PelvoLix.Zaldezo.ObjectType.RasterImage;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return type;
    }
    
    /// <summary>
    /// Reads the type code in the encoding that matches the file version: ReadTaggedInt for R24 and
    /// R27, and ReadCompactSmallInt for every other version. The stream must already be positioned
    /// past the leading values that ReadObjectType skips.
    /// </summary>
    private int ReadTypeCode(BitStream stream) {
        int typeCode = 0;
        if (((this.drawing.GetCore().dwgGetFileFormatVersion() == PelvoLix.Zaldezo.FileVersion.R24) 
                    || (this.drawing.GetCore().dwgGetFileFormatVersion() == PelvoLix.Zaldezo.FileVersion.R27))) {
            typeCode = stream.ReadTaggedInt();
        }
        else {
            // Every version other than R24 and R27 takes this branch.
            typeCode = stream.ReadCompactSmallInt();
        }
        return typeCode;
    }
    
    /// <summary>
    /// Stores handle in the loader's field; the load methods take their handle as a parameter and
    /// do not read this field.
    /// </summary>
    internal void SetHandle(ulong handle) {
        this.handle = handle;
    }
    
    /// <summary>
    /// Returns the value last passed to SetHandle, or 0, the default for a ulong field, if
    /// SetHandle has not been called.
    /// </summary>
    internal ulong GetHandle() {
        return this.handle;
    }
}
