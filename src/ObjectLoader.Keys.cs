/// <summary>
/// The key-index members that Drawing and the table lists read from the object pool. They are
/// declared plainly and are not set anywhere, so each reads 0.
/// </summary>
internal sealed partial class ObjectLoader {
    
    // Key range used by Drawing.readFile for the viewport and view keys and the address mask.
    public int KeyMinimum;
    public int KeyMiddle;
    public int KeyMaximum;
    
    // Key indices read by BlockList.
    public int baseIx;
    public int regAppIx;
    public int styleIx;
    public int styleIx12;
    public int lineIx;
    public int layerIx;
    public int ucsIx;
    public int blockIndex;
    
    // Key indices read by DimStyleList.
    public int RegisteredApp;
    public int Viewport;
    public int TextStyle;
    public int View;
    public int Linetype;
    public int Layer;
    public int Ucs;
    public int Block;
    
    // Key indices read by GroupList.
    public int InsertHandle;
    public int RegAppHandle;
    public int TextStyleHandle;
    public int BlockHandle;
    public int LayerHandle;
    public int ViewHandle;
    public int VPortHandle;
    public int LinetypeHandle;
    
    // Key indices read by LayerList.
    public int ObjHandleBitsizeArea;
    public int ObjHandleAppSize;
    public int ObjHandleTextStylesSize;
    public int ObjHandleViewsSize;
    public int ObjHandleLinetypesSize;
    public int ObjHandleNamedObjectsDictionarySize;
    public int ObjHandleVariablesSize;
    public int ObjHandleBlocksSize;
    
    // Key indices read by LayoutList.
    public int RegisteredAppsKey;
    public int ExtraKey2;
    public int TextStylesKey;
    public int ViewsKey;
    public int LinetypesKey;
    public int LayersKey;
    public int ExtraKey1;
    public int BlocksKey;
    
    // Key indices read by LinetypeList.
    public int OriginIndex;
    public int AppTableIndex;
    public int TextStyleTableIndex;
    public int ViewTableIndex;
    public int LinetypeTableIndex;
    public int LayerTableIndex;
    public int ReservedIndex;
    public int BlockTableIndex;
    
    // Key indices read by MLineStyleList (aut also by ViewList).
    public int aul;
    public int aut;
    public int aum;
    public int aup;
    public int aun;
    public int auo;
    public int aur;
    public int auq;
    
    // Key indices read by RegisteredAppList.
    public int DocumentKeyIndex;
    public int DocumentCode;
    public int TextStyleCode;
    public int ViewCode;
    public int LinetypeCode;
    public int LayerCode;
    public int LayerKeyIndex;
    public int BlockCode;
    
    // Key indices read by TextStyleList.
    public int LastVPortHandleRef;
    public int LastRegisteredAppHandleRef;
    public int LastTextStyleHandleRef;
    public int LastViewHandleRef;
    public int LastLineTypeHandleRef;
    public int LastLayerHandleRef;
    public int LastUcsHandleRef;
    public int LastBlockHandleRef;
}
