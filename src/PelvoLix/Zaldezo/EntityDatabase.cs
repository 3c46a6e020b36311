using System;
using System.Collections.Generic;

using PelvoLix.Zaldezo.Exceptions;

namespace PelvoLix.Zaldezo
{
	/// <summary>Provides data paging support when selecting drawing entities.</summary>
	/// <remarks>
	/// <para>Note that paging is only supported when entities are selected via calls to 
	/// Select(pageSize), Select(layerFilter, layerNames, pageSize) and 
	/// Select(layerFilter, layerNames, entityTypeFilter, entityTypes, pageSize) and that 
	/// pageSize must be greater than zero.</para>
	/// </remarks>
	public class EntityDatabase
	{
		/// <summary>
		/// Paging state. Each Select overwrites all of it, so an instance follows one selection at
		/// a time and paging calls continue the latest one.
		/// </summary>
		private Drawing drawing;												// Backreference to the parent Drawing object
		private Block drawingBlock;												// The drawing's model or paper space block, depending on the value of the blockIndex argument supplied to the constructor
		private bool bof, eof;													// Flag indicates if RecordSetObject is BOF or EOF
		private int pageIndex;													// Index of the current record set
		private int pageSize;													// Max number of entities on a record set
		private FilterMethod layerFilter;										// Layer filter option
		private List<string> layerList;											// List of layer names after being filtered
		private FilterMethod entityFilter;										// Entity filter option
		private List<ObjectType> entityList;									// List of entity types after being filtered
		private int pagedEntityCount;											// Total number of entities for the whole paged data
		private EntityNode headEntityObject;									// The first entity in the Block that passes the filters
		private CursorState entityListMarker;									// Saved cursor position just after the first filtered entity
		private EntityNode tailEntityObject;									// The last entity in the Block that passes the filters
		private EntryCursor entityCursor;										// Cursor over the Block's entity handles
		private bool blockEntityIsOnLayer_flag;									// Set when a child of an inserted block is on one of the filtered layers
		private HashSet<ulong> blockEntityIsOnLayer_path = new HashSet<ulong>();	// Handles of the blocks on the current descent path
		private EntityNode entityItem;											// Used to cache last read entity when paging

		internal EntityDatabase(Block blockIndex, Drawing drawing)
		{
			drawingBlock = blockIndex;
			this.drawing = drawing;
			// Both flags start true so NextPage and PreviousPage throw until a Select has built a
			// page.
			bof = true;
			eof = true;
			pageIndex = 0;
			this.pageSize = 0;
		}

		/// <summary>The index of the current entity record type being returned by this object.</summary>
		public int CurrentPage
		{
			get { return pageIndex; }
		}

		/// <summary>The number of records returned each page by this object.</summary>
		public int PageSize
		{
			get { return pageSize; }
		}

		/// <summary>TRUE - Beginning Of File, the drawing has no entities or paging has been set to return zero entities.</summary>
		public bool BOF
		{
			get { return bof; }
		}

		/// <summary>TRUE - End Of File, the drawing has no entities or paging has been set to return zero entities.</summary>
		public bool EOF
		{
			get { return eof; }
		}

		/// <summary>Selects whole of Block entity list.</summary>
		/// <returns>A DrawingEntityList if any entities are found, otherwise an empty DrawingEntityList.</returns>
		public DrawingEntityList Select()
		{
			DrawingEntityList entities = null;

			// Dispatches on the file format. Any version not listed here makes Select return null
			// rather than an empty list.
			if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R15)
			{
				entities = selectR12();
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R18)
			{
				entities = selectR2000();
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R21)
			{
				entities = selectR2000();
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R24)
			{
				entities = selectR2000();
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R27)
			{
				entities = selectR2000();
			}

			return entities;
		}

		private DrawingEntityList selectR12()
		{
			DrawingEntityList entities = null;

			// Set everything to be a single page
			bof = true;
			eof = true;
			pageIndex = 1;
			pageSize = 0;

			// Filter off lists
			layerFilter = FilterMethod.ReturnAll;
			layerList = null;
			entityFilter = FilterMethod.ReturnAll;
			entityList = null;

			// The chain starts at the handle GetOwnerHandle returns and ends at the entity whose
			// handle equals GetExtensionDictionaryHandle. A zero in either means no chain, so the
			// list is empty and bof and eof stay true.
			if ((drawingBlock.GetOwnerHandle() == 0) || (drawingBlock.GetExtensionDictionaryHandle() == 0))
			{
				entities = new DrawingEntityList();
				pagedEntityCount = 0;
				headEntityObject = null;
			}
			else
			{
				bool ok;
				// If no entity passes the filter, ok is false and the result is empty with bof and
				// eof still true, so paging calls throw.
				headEntityObject = selectEntities(drawingBlock.GetOwnerHandle(), out ok);

				if (ok)
				{
					// One full pass finds the tail, which createList needs to set eof, and counts
					// the filtered entities.
					tailEntityObject = selectPagedHeadEntity(headEntityObject, out pagedEntityCount);

					EntityNode eci;
					eci = findPageStart(1, 0);
					entities = createList(eci, 0);
				}
				else
				{
					entities = new DrawingEntityList();
					pagedEntityCount = 0;
					headEntityObject = null;
				}
			}

			return entities;
		}

		private DrawingEntityList selectR2000()
		{
			DrawingEntityList entities = null;

			// Set everything to be a single page
			bof = true;
			eof = true;
			pageIndex = 1;
			pageSize = 0;

			// Filter off lists
			layerFilter = FilterMethod.ReturnAll;
			layerList = null;
			entityFilter = FilterMethod.ReturnAll;
			entityList = null;

			// Prepare the cursor over the block's entity handles
			entityCursor = new EntryCursor(drawing, drawingBlock.UniqueId);
			entityCursor.Reset();

			// An empty cursor gives an empty list at once; no handle is read from it.
			if (entityCursor.GetCount() <= 0)
			{
				entities = new DrawingEntityList();
				pagedEntityCount = 0;
				headEntityObject = null;
			}
			else
			{
				bool ok;
				// On return the cursor stands just after the head, which is the position saved
				// next.
				headEntityObject = selectEntitiesR18(out ok);

				if (ok)
				{
					// The position must be saved here, right after the head was read and before
					// selectPagedHeadEntityR18 walks the cursor to the end. findFilteredEntity
					// restores it so that the head's GetNextHandle again yields the entity after
					// the head.
					entityListMarker = entityCursor.SavePosition();
					tailEntityObject = selectPagedHeadEntityR18(headEntityObject, out pagedEntityCount);

					EntityNode eci;
					eci = findPageStart(1, 0);
					entities = createList(eci, 0);
				}
				else
				{
					entities = new DrawingEntityList();
					pagedEntityCount = 0;
					headEntityObject = null;
				}
			}

			return entities;
		}

		/// <summary>
		/// Selects paged entities from the model space Block.
		/// </summary>
		/// <param name="pageSize">Number of drawing entities to return at a time.</param>
		/// <returns>A DrawingEntityList if any entities are found, otherwise an empty DrawingEntityList.</returns>
		public DrawingEntityList Select(int pageSize)
		{
			DrawingEntityList entities = null;

			if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R15)
			{
				entities = selectR12(pageSize);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R18)
			{
				entities = selectR2000(pageSize);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R21)
			{
				entities = selectR2000(pageSize);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R24)
			{
				entities = selectR2000(pageSize);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R27)
			{
				entities = selectR2000(pageSize);
			}

			return entities;
		}

		private DrawingEntityList selectR12(int pageSize)
		{
			DrawingEntityList entities = null;

			// Set everything to be a single page
			bof = true;
			eof = true;
			pageIndex = 1;
			// Stored because NextPage and PreviousPage build later pages with the same size.
			this.pageSize = pageSize;

			// Filter off lists
			layerFilter = FilterMethod.ReturnAll;
			layerList = null;
			entityFilter = FilterMethod.ReturnAll;
			entityList = null;

			if ((drawingBlock.GetOwnerHandle() == 0) || (drawingBlock.GetExtensionDictionaryHandle() == 0))
			{
				entities = new DrawingEntityList();
				pagedEntityCount = 0;
				headEntityObject = null;
			}
			else
			{
				bool ok;
				headEntityObject = selectEntities(drawingBlock.GetOwnerHandle(), out ok);

				if (ok)
				{
					tailEntityObject = selectPagedHeadEntity(headEntityObject, out pagedEntityCount);

					EntityNode eci;
					eci = findPageStart(1, pageSize);
					entities = createList(eci, pageSize);
				}
				else
				{
					entities = new DrawingEntityList();
					pagedEntityCount = 0;
					headEntityObject = null;
				}
			}

			return entities;
		}

		private DrawingEntityList selectR2000(int pageSize)
		{
			DrawingEntityList entities = null;

			// Set everything to be a single page
			bof = true;
			eof = true;
			pageIndex = 1;
			this.pageSize = pageSize;

			// Filter off lists
			layerFilter = FilterMethod.ReturnAll;
			layerList = null;
			entityFilter = FilterMethod.ReturnAll;
			entityList = null;

			// Prepare the cursor over the block's entity handles
			entityCursor = new EntryCursor(drawing, drawingBlock.UniqueId);
			entityCursor.Reset();

			if (entityCursor.GetCount() <= 0)
			{
				entities = new DrawingEntityList();
				pagedEntityCount = 0;
				headEntityObject = null;
			}
			else
			{
				bool ok;
				headEntityObject = selectEntitiesR18(out ok);

				if (ok)
				{
					entityListMarker = entityCursor.SavePosition();
					tailEntityObject = selectPagedHeadEntityR18(headEntityObject, out pagedEntityCount);

					EntityNode eci;
					eci = findPageStart(1, pageSize);
					entities = createList(eci, pageSize);
				}
				else
				{
					entities = new DrawingEntityList();
					pagedEntityCount = 0;
					headEntityObject = null;
				}
			}

			return entities;
		}

		/// <summary>Selects drawing entities that match a layer list filter.</summary>
		/// <param name="layerFilter">Specifies whether the layer list contains those layers to be included or those to be excluded.</param>
		/// <param name="layerNames">List containing layer names for inclusion/exclusion depending on the value of the layerFilter object.</param>
		/// <param name="pageSize">Number of drawing entities to return at a time.</param>
		/// <returns>A DrawingEntityList if any selected entities are found, otherwise an empty DrawingEntityList.</returns>
		public DrawingEntityList Select(FilterMethod layerFilter, List<string> layerNames, int pageSize)
		{
			DrawingEntityList entities = null;

			if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R15)
			{
				entities = selectR12(layerFilter, layerNames, pageSize);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R18)
			{
				entities = selectR2000(layerFilter, layerNames, pageSize);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R21)
			{
				entities = selectR2000(layerFilter, layerNames, pageSize);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R24)
			{
				entities = selectR2000(layerFilter, layerNames, pageSize);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R27)
			{
				entities = selectR2000(layerFilter, layerNames, pageSize);
			}

			return entities;
		}

		private DrawingEntityList selectR12(FilterMethod layerFilter, List<string> layerNames, int pageSize)
		{
			DrawingEntityList entities = null;

			// Set everything to be a single page
			bof = true;
			eof = true;
			pageIndex = 1;
			this.pageSize = pageSize;

			// Set the filter options
			this.layerFilter = layerFilter;
			this.layerList = layerNames;
			entityFilter = FilterMethod.ReturnAll;
			entityList = null;

			if ((drawingBlock.GetOwnerHandle() == 0) || (drawingBlock.GetExtensionDictionaryHandle() == 0))
			{
				entities = new DrawingEntityList();
				pagedEntityCount = 0;
				headEntityObject = null;
			}
			else
			{
				bool ok;
				headEntityObject = selectEntities(drawingBlock.GetOwnerHandle(), out ok);

				if (ok)
				{
					tailEntityObject = selectPagedHeadEntity(headEntityObject, out pagedEntityCount);

					EntityNode eci;
					eci = findPageStart(1, pageSize);
					entities = createList(eci, pageSize);
				}
				else
				{
					entities = new DrawingEntityList();
					pagedEntityCount = 0;
					headEntityObject = null;
				}
			}

			return entities;
		}

		private DrawingEntityList selectR2000(FilterMethod layerFilter, List<string> layerNames, int pageSize)
		{
			DrawingEntityList entities = null;

			// Set everything to be a single page
			bof = true;
			eof = true;
			pageIndex = 1;
			this.pageSize = pageSize;

			// Set the filter options
			this.layerFilter = layerFilter;
			this.layerList = layerNames;
			entityFilter = FilterMethod.ReturnAll;
			entityList = null;

			// Prepare the cursor over the block's entity handles
			entityCursor = new EntryCursor(drawing, drawingBlock.UniqueId);
			entityCursor.Reset();

			if (entityCursor.GetCount() <= 0)
			{
				entities = new DrawingEntityList();
				pagedEntityCount = 0;
				headEntityObject = null;
			}
			else
			{
				bool ok;
				headEntityObject = selectEntitiesR18(out ok);

				if (ok)
				{
					entityListMarker = entityCursor.SavePosition();
					tailEntityObject = selectPagedHeadEntityR18(headEntityObject, out pagedEntityCount);

					EntityNode eci;
					eci = findPageStart(1, pageSize);
					entities = createList(eci, pageSize);
				}
				else
				{
					entities = new DrawingEntityList();
					pagedEntityCount = 0;
					headEntityObject = null;
				}
			}

			return entities;
		}

		/// <summary>
		/// Selects drawing entities that match a layer list and entity filter.
		/// </summary>
		/// <param name="layerFilter">Specifies whether the layer list contains those layers to be included or those to be excluded.</param>
		/// <param name="layerNames">List containing layer names for inclusion/exclusion depending on the value of the layerFilter object.</param>
		/// <param name="entityTypeFilter">Specifies whether the entity list contains those entities to be included or those to be excluded.</param>
		/// <param name="entityTypes">List containing entity types for inclusion/exclusion depending on the value of the entityTypeFilter object.</param>
		/// <param name="pageSize">Number of drawing entities to return at a time.</param>
		/// <returns>A DrawingEntityList if any selected entities are found, otherwise an empty DrawingEntityList.</returns>
		public DrawingEntityList Select(FilterMethod layerFilter, List<string> layerNames, FilterMethod entityTypeFilter, List<ObjectType> entityTypes, int pageSize)
		{
			DrawingEntityList entities = null;

			if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R15)
			{
				entities = selectR12(layerFilter, layerNames, entityTypeFilter, entityTypes, pageSize);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R18)
			{
				entities = selectR2000(layerFilter, layerNames, entityTypeFilter, entityTypes, pageSize);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R21)
			{
				entities = selectR2000(layerFilter, layerNames, entityTypeFilter, entityTypes, pageSize);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R24)
			{
				entities = selectR2000(layerFilter, layerNames, entityTypeFilter, entityTypes, pageSize);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R27)
			{
				entities = selectR2000(layerFilter, layerNames, entityTypeFilter, entityTypes, pageSize);
			}

			return entities;
		}

		private DrawingEntityList selectR12(FilterMethod layerFilter, List<string> layerNames, FilterMethod entityTypeFilter, List<ObjectType> entityTypes, int pageSize)
		{
			DrawingEntityList entities = null;

			// Set everything to be a single page
			bof = true;
			eof = true;
			pageIndex = 1;
			this.pageSize = pageSize;

			// Set the filter options
			this.layerFilter = layerFilter;
			this.layerList = layerNames;
			this.entityFilter = entityTypeFilter;
			this.entityList = entityTypes;

			if ((drawingBlock.GetOwnerHandle() == 0) || (drawingBlock.GetExtensionDictionaryHandle() == 0))
			{
				entities = new DrawingEntityList();
				pagedEntityCount = 0;
				headEntityObject = null;
			}
			else
			{
				bool ok;
				headEntityObject = selectEntities(drawingBlock.GetOwnerHandle(), out ok);

				if (ok)
				{
					tailEntityObject = selectPagedHeadEntity(headEntityObject, out pagedEntityCount);

					EntityNode eci;
					eci = findPageStart(1, pageSize);
					entities = createList(eci, pageSize);
				}
				else
				{
					entities = new DrawingEntityList();
					pagedEntityCount = 0;
					headEntityObject = null;
				}
			}

			return entities;
		}

		private DrawingEntityList selectR2000(FilterMethod layerFilter, List<string> layerNames, FilterMethod entityTypeFilter, List<ObjectType> entityTypes, int pageSize)
		{
			DrawingEntityList entities = null;

			// Set everything to be a single page
			bof = true;
			eof = true;
			pageIndex = 1;
			this.pageSize = pageSize;

			// Set the filter options
			this.layerFilter = layerFilter;
			this.layerList = layerNames;
			this.entityFilter = entityTypeFilter;
			this.entityList = entityTypes;

			// Prepare the cursor over the block's entity handles
			entityCursor = new EntryCursor(drawing, drawingBlock.UniqueId);
			entityCursor.Reset();

			if (entityCursor.GetCount() <= 0)
			{
				entities = new DrawingEntityList();
				pagedEntityCount = 0;
				headEntityObject = null;
			}
			else
			{
				bool ok;
				headEntityObject = selectEntitiesR18(out ok);

				if (ok)
				{
					entityListMarker = entityCursor.SavePosition();
					tailEntityObject = selectPagedHeadEntityR18(headEntityObject, out pagedEntityCount);

					EntityNode eci;
					eci = findPageStart(1, pageSize);
					entities = createList(eci, pageSize);
				}
				else
				{
					entities = new DrawingEntityList();
					pagedEntityCount = 0;
					headEntityObject = null;
				}
			}

			return entities;
		}

		/// <summary>
		/// Returns the next drawing entity page from a paged Select.
		/// </summary>
		/// <returns>A DrawingEntityList containing next page of drawing entities.</returns>
		public DrawingEntityList NextPage()
		{
			DrawingEntityList entities = null;

			// eof stays true after a Select until a page stops short of the tail, so calling this
			// before such a page exists throws.
			if (eof)
			{
				throw new Exceptions.EntityDatabaseEOF("Current page is EOF");
			}

			// pageIndex counts from 1 and is moved before the page is built.
			pageIndex++;
			bof = false;

			EntityNode current = getNextPageStartItem();
			entities = createList(current, pageSize);
			return entities;
		}

		/// <summary>
		/// Continues from the last entity of the previous page. For chained entities this relies on
		/// the cursor still standing just after entityItem, as createList leaves it. eof being
		/// false means the tail has not been returned yet, and the tail passes the filter, so the
		/// search ends on it at the latest.
		/// </summary>
		private EntityNode getNextPageStartItem()
		{
			EntityNode next = null;

			next = read(entityItem.GetNextHandle(), entityCursor);
			while (true)
			{
				if (filterEC(next))
				{
					break;
				}

				if (next.GetHandle() == tailEntityObject.GetHandle())
				{
					throw new Exceptions.ZaldezoException("End of list reached without filter match");
				}

				next = read(next.GetNextHandle(), entityCursor);
			}

			return next;
		}

		/// <summary>
		/// Returns the previous drawing entity page from a paged Select.
		/// </summary>
		/// <returns>A DrawingEntityList containing previous page of drawing entities.</returns>
		public DrawingEntityList PreviousPage()
		{
			DrawingEntityList entities = null;

			if (bof)
			{
				throw new Exceptions.EntityDatabaseBOF("Current page is BOF");
			}

			pageIndex--;
			eof = false;
			// Returning to page 1 sets bof, so a further PreviousPage throws.
			if (pageIndex == 1)
			{
				bof = true;
			}

			EntityNode start;
			// The chain can only be read forwards, so an earlier page is found by walking again
			// from the head; the cost grows with the page number.
			start = findPageStart(pageIndex, this.pageSize);
			entities = createList(start, this.pageSize);
			return entities;
		}

		/// <summary>
		/// Walks the chain from offset to the first entity that passes the filter. When none
		/// passes, ok is false and the last entity read is returned.
		/// </summary>
		private EntityNode selectEntities(ulong offset, out bool ok)
		{
			EntityNode firstEntityObject = null;

			firstEntityObject = read(offset, entityCursor);

			ok = true;
			while (!filterEC(firstEntityObject))
			{
				// The end test comes after the filter test, so an end entity that passes is still
				// returned with ok true.
				if (firstEntityObject.GetHandle() == drawingBlock.GetExtensionDictionaryHandle())
				{
					// Not found a start node that satisfies the filter
					ok = false;
					break;
				}
				firstEntityObject = read(firstEntityObject.GetNextHandle(), entityCursor);
			}

			return firstEntityObject;
		}

		/// <summary>
		/// count is the number of handles read from the cursor, already 1 here. When it reaches
		/// GetCount, every entity has been tried and ok becomes false.
		/// </summary>
		private EntityNode selectEntitiesR18(out bool ok)
		{
			EntityNode firstEntityObject = null;

			firstEntityObject = read(entityCursor.ReadNextHandle(), entityCursor);

			int count = 1;
			ok = true;
			while (!filterEC(firstEntityObject))
			{
				if (count == entityCursor.GetCount())
				{
					ok = false;
					break;
				}
				firstEntityObject = read(firstEntityObject.GetNextHandle(), entityCursor);
				count++;
			}

			return firstEntityObject;
		}

		/// <summary>
		/// Returns the last entity from fieldObject to the end of the chain that passes the filter,
		/// or null when none does. pagedEntityCount counts every passing entity, fieldObject
		/// included.
		/// </summary>
		private EntityNode selectPagedHeadEntity(EntityNode fieldObject, out int pagedEntityCount)
		{
			EntityNode firstEntityObject = null;

			EntityNode tmp = null;
			firstEntityObject = fieldObject;
			pagedEntityCount = 0;
			while (true)
			{
				if (filterEC(firstEntityObject))
				{
					tmp = firstEntityObject;
					pagedEntityCount++;
				}
				if (firstEntityObject.GetHandle() == drawingBlock.GetExtensionDictionaryHandle())
				{
					break;
				}
				firstEntityObject = read(firstEntityObject.GetNextHandle(), entityCursor);
			}
			return tmp;
		}

		private EntityNode selectPagedHeadEntityR18(EntityNode fieldObject, out int pagedEntityCount)
		{
			EntityNode firstEntityObject = null;

			EntityNode tmp = null;
			firstEntityObject = fieldObject;
			pagedEntityCount = 0;
			while (true)
			{
				if (filterEC(firstEntityObject))
				{
					tmp = firstEntityObject;
					pagedEntityCount++;
				}
				// Stops once the cursor index reaches its count, that is after the last handle has
				// been read.
				if (entityCursor.GetIndex() == entityCursor.GetCount())
				{
					break;
				}
				firstEntityObject = read(firstEntityObject.GetNextHandle(), entityCursor);
			}
			return tmp;
		}

		private EntityNode findPageStart(int n, int psize)
		{
			EntityNode firstEntityInListObject = null;
			// This is the number of filtered entities to skip before the page starts. For example,
			// page 3 of size 10 skips 20 and starts on the 21st match. Page 1, or a page size of
			// 0, starts on the head.
			int count = (n - 1) * psize;

			firstEntityInListObject = findFilteredEntity(count);
			return firstEntityInListObject;
		}

		/// <summary>
		/// Returns the filtered entity at zero-based position ix, counting from the head. The walk
		/// has no end test, so ix must be below the number of entities that pass the filter.
		/// </summary>
		private EntityNode findFilteredEntity(int ix)
		{
			EntityNode firstEntityObject = null;
			EntityNode firstEntityInListObject = null;
			int count = 0;

			firstEntityObject = headEntityObject;
			if (drawing.GetCore().dwgGetFileFormatVersion() > FileVersion.R15)
			{
				// Chained entities take their next handle from the cursor, so the cursor is
				// rewound to just after the head before the walk starts again from the head.
				// LegacyEntity nodes hold their own next handle and need no rewind.
				entityCursor.RestorePosition(entityListMarker);
			}
			while (true)
			{
				if (filterEC(firstEntityObject))
				{
					firstEntityInListObject = firstEntityObject;
					if (count == ix)
					{
						break;
					}
					count++;
				}
				firstEntityObject = read(firstEntityObject.GetNextHandle(), entityCursor);
			}
			return firstEntityInListObject;
		}

		/// <summary>
		/// Builds one page starting at current, adding entities that pass the filter until pageSize
		/// have been added or the tail has been added. count is already 1 after the first add, so a
		/// pageSize of 0 or less never stops the loop and the whole filtered set becomes one page
		/// ending on the tail. entityItem is left on the last entity added, with the cursor just
		/// after it, which is where NextPage resumes.
		/// </summary>
		private DrawingEntityList createList(EntityNode current, int pageSize)
		{
			DrawingEntityList returnList = null;
			int count;
			EntityNode currentHeadItem = current;
			returnList = new DrawingEntityList();
			IEntityPool<DrawingEntity> entityListLocal = returnList;

			count = 0;
			while (true)
			{
				if (filterEC(currentHeadItem))
				{
					DrawingEntity newEntity = drawingBlock.Drawing.GetObjectTable().GetEntity(currentHeadItem.GetHandle());
					entityListLocal.AddFromPool(newEntity);
					entityItem = currentHeadItem;

					count++;
					// The tail test comes before the page-size test, so a page that ends exactly
					// on the tail still sets eof, and NextPage then throws instead of returning an
					// empty page.
					if (currentHeadItem.GetHandle() == tailEntityObject.GetHandle())
					{
						eof = true;
						break;
					}

					if (count == pageSize)
					{
						eof = false; // Not the last entity so enable Next button
						break;
					}
				}

				currentHeadItem = read(currentHeadItem.GetNextHandle(), entityCursor);
			}
			return returnList;
		}

		private EntityNode read(ulong offset, EntryCursor reader)
		{
			EntityNode eci = null;

			if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R15)
			{
				eci = readR12(offset);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R18)
			{
				eci = readR2000(offset, reader);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R21)
			{
				eci = readR2021(offset, reader);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R24)
			{
				eci = readR2024(offset, reader);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R27)
			{
				eci = readR2027(offset, reader);
			}

			return eci;
		}

		private EntityNode readR12(ulong offset)
		{
			ulong next, linkHandle;
			byte[] buf;
			BitStream strm;
			int type, handleStreamBits;
			CompactInteger reference;
			int eedSize, hasGraphics, graphicsSize, i, entityMode, reactorCount, noLinks;
			ulong layerId;
			Layer layer;
			EntityNode eci = null;
			ClassDefinition cdef;
			int sizeLength;
			ObjectType oType;
			int linetypeFlags = 0;
			EntityFlags plotStyleFlags = EntityFlags.None;

			// Read the object data block: size, object type and the bit size of the data part
			buf = drawing.GetCore().dwgGetSectionMap().GetChunkData(offset);
			if (buf == null)
				throw new MissingDataException();
			strm = new BitStream(buf);
			strm.ReadCompactInt32WithLength(out sizeLength);
			type = strm.ReadCompactSmallInt();
			oType = drawing.GetObjectTable().ResolveObjectType(type, out cdef);
			handleStreamBits = strm.ReadInt32();
			reference = new CompactInteger();
			reference.ReadValue(strm);

			// Step over the extended data
			eedSize = strm.ReadCompactSmallInt();
			// Each extended data entry is a handle followed by eedSize bytes; a size of 0 ends the
			// list.
			while (eedSize != 0)
			{
				reference.ReadValue(strm);
				strm.SkipBytes(eedSize);
				eedSize = strm.ReadCompactSmallInt();
			}

			// Step over the graphic data
			hasGraphics = strm.ReadOneBit();
			if (hasGraphics == 1)
			{
				graphicsSize = strm.ReadInt32();
				// The graphics are stepped over one byte at a time, graphicsSize bytes in all.
				for (i = 0; i < graphicsSize; i++)
				{
					strm.ReadByte();
				}
			}

			entityMode = strm.ReadTwoBits();
			reactorCount = strm.ReadSmallTagged();
			noLinks = strm.ReadOneBit();
			// For inserts these fields are consumed; the two flags decide later whether a linetype
			// and a plot style handle precede the block handle.
			if (oType == ObjectType.BlockReference || oType == ObjectType.MInsertBlockReference)
			{
				strm.ReadCompactSmallInt();
				strm.ReadDoubleTagged();
				linetypeFlags = strm.ReadTwoBits();
				plotStyleFlags = (EntityFlags)strm.ReadTwoBits();
			}

			// Move on to the handle references
			strm = createHandleStream(handleStreamBits, sizeLength, buf);
			if (entityMode == 0)
			{
				reference.ReadValue(strm);
			}
			for (i = 0; i < reactorCount; i++)
			{
				reference.ReadValue(strm);
			}
			// One more handle lies between the reactors and the links; it is read only to step
			// over it.
			reference.ReadValue(strm);
			reference.GetValue();
			if (noLinks == 0)
			{
				reference.ReadValue(strm);
				// A link is relative when its width says so. Widths 6 and 8 mean one handle after
				// or before offset, 10 and 12 add or subtract the value, and any other width gives
				// an absolute handle. For example, offset 0x40 with width 10 and value 3 gives
				// 0x43.
				switch (reference.GetWidth())
				{
					case 6:
						linkHandle = offset + 1UL;
						break;
					case 8:
						linkHandle = offset - 1UL;
						break;
					case 10:
						linkHandle = offset + reference.GetValue();
						break;
					case 12:
						linkHandle = offset - reference.GetValue();
						break;
					default:
						linkHandle = reference.GetValue();
						break;
				}

				// The second link overwrites linkHandle, so next comes from the second link only.
				reference.ReadValue(strm);
				switch (reference.GetWidth())
				{
					case 6:
						linkHandle = offset + 1UL;
						break;
					case 8:
						linkHandle = offset - 1UL;
						break;
					case 10:
						linkHandle = offset + reference.GetValue();
						break;
					case 12:
						linkHandle = offset - reference.GetValue();
						break;
					default:
						linkHandle = reference.GetValue();
						break;
				}
				next = linkHandle;
			}
			else
			{
				// Without links, the next entity is taken to be the one at the following handle.
				next = offset + 1UL;
			}

			reference.ReadValue(strm);
			layerId = reference.GetValue();
			layer = (Layer)drawing.GetObjectTable().GetObjectOfType(layerId, ObjectType.Layer);

			// Create the appropriate entity object to return to the caller
			if (drawing.Viewports.GetLookupIndex() == 1)
			{
				eci = new LegacyEntity(offset, next, layer.Name, drawing.RegisteredApps.ResolveObjectType(oType, 7, drawing.Views.GetSortKey()));
			}
			else if (drawing.Viewports.GetLookupIndex() == 2)
			{
				eci = new LegacyEntity(offset, next, layer.Name, drawing.TextStyles.ResolveObjectType(oType, 4, drawing.Views.GetSortKey()));
			}
			else if (drawing.Viewports.GetLookupIndex() == 3)
			{
				eci = new LegacyEntity(offset, next, layer.Name, drawing.Linetypes.ResolveObjectType(oType, 9, drawing.Views.GetSortKey()));
			}
			else if (drawing.Viewports.GetLookupIndex() == 4)
			{
				eci = new LegacyEntity(offset, next, layer.Name, drawing.Layers.ValidateObjectType(oType, 3, drawing.Views.GetSortKey()));
			}
			else if (drawing.Viewports.GetLookupIndex() == 5)
			{
				eci = new LegacyEntity(offset, next, layer.Name, drawing.Layouts.ResolveObjectType(oType, 1, drawing.Views.GetSortKey()));
			}
			else if (drawing.Viewports.GetLookupIndex() == 6)
			{
				eci = new LegacyEntity(offset, next, layer.Name, drawing.Blocks.ResolveType(oType, 8, drawing.Views.GetSortKey()));
			}
			else if (drawing.Viewports.GetLookupIndex() == 7)
			{
				eci = new LegacyEntity(offset, next, layer.Name, drawing.MLineStyles.ResolveType(oType, 5, drawing.Views.GetSortKey()));
			}
			else if (drawing.Viewports.GetLookupIndex() == 8)
			{
				eci = new LegacyEntity(offset, next, layer.Name, drawing.DimStyles.FilterByVersion(oType, 2, drawing.Views.GetSortKey()));
			}
			else if (drawing.Viewports.GetLookupIndex() == 9)
			{
				eci = new LegacyEntity(offset, next, layer.Name, drawing.Groups.ResolveObjectType(oType, 6, drawing.Views.GetSortKey()));
			}

			// Inserts carry the handle of the block they reference
			if (oType == ObjectType.BlockReference || oType == ObjectType.MInsertBlockReference)
			{
				if (linetypeFlags == 3)
				{
					reference.ReadValue(strm);
				}
				if (plotStyleFlags == EntityFlags.HandlePresent)
				{
					reference.ReadValue(strm);
				}
				reference.ReadValue(strm);
				eci.SetBlockHandle(reference.GetValue());
			}

			return eci;
		}

		private EntityNode readR2000(ulong offset, EntryCursor cursor)
		{
			byte[] buf;
			BitStream strm;
			int sizeLength, type, handleStreamBits, entityMode, reactorCount;
			bool hasXDictionary, hasColorHandle;
			ulong layerId;
			Layer layer;
			EntityNode eci = null;
			ClassDefinition cdef;
			int eedSize, hasGraphics;
			CompactInteger reference;
			int graphicsSize, i;
			ObjectType oType;
			int linetypeFlags = 0;
			EntityFlags plotStyleFlags = EntityFlags.None;

			// Read the object data block: size, object type and the bit size of the data part
			buf = drawing.GetCore().dwgGetSectionMap().GetChunkData(offset);
			if (buf == null)
				throw new MissingDataException();

			strm = new BitStream(buf);
			strm.ReadCompactInt32WithLength(out sizeLength);
			type = strm.ReadCompactSmallInt();
			oType = drawing.GetObjectTable().ResolveObjectType(type, out cdef);
			handleStreamBits = strm.ReadInt32();
			reference = new CompactInteger();
			reference.ReadValue(strm);

			// Step over the extended data
			eedSize = strm.ReadCompactSmallInt();
			if (eedSize > 0)
			{
				do
				{
					reference.ReadValue(strm);
					strm.SkipBytes(eedSize);
					eedSize = strm.ReadCompactSmallInt();
				} while (eedSize != 0);
			}

			// Step over the graphic data
			hasGraphics = strm.ReadOneBit();
			if (hasGraphics == 1)
			{
				graphicsSize = strm.ReadInt32();
				for (i = 0; i < graphicsSize; i++)
				{
					strm.ReadByte();
				}
			}

			entityMode = strm.ReadTwoBits();
			reactorCount = strm.ReadSmallTagged();
			// The bit is inverted: 0 means an extension dictionary handle is present in the handle
			// stream.
			hasXDictionary = (strm.ReadOneBit() == 0);
			readColor(strm, out hasColorHandle);
			if (oType == ObjectType.BlockReference || oType == ObjectType.MInsertBlockReference)
			{
				strm.ReadDoubleTagged();
				linetypeFlags = strm.ReadTwoBits();
				plotStyleFlags = (EntityFlags)strm.ReadTwoBits();
			}

			// Move on to the handle references
			strm = createHandleStream(handleStreamBits, sizeLength, buf);
			// Only when entityMode is 0 does the handle stream carry one handle ahead of the
			// reactors, and it is read only to be skipped.
			if (entityMode == 0)
			{
				reference.ReadValue(strm);
			}
			for (i = 0; i < reactorCount; i++)
			{
				reference.ReadValue(strm);
			}
			if (hasXDictionary)
			{
				reference.ReadValue(strm);
			}
			if (hasColorHandle)
			{
				reference.ReadValue(strm);
			}
			// The handles before this one must be stepped over in exactly stream order, since the
			// layer handle is simply the next one read.
			reference.ReadValue(strm);
			layerId = reference.GetValue();
			layer = (Layer)drawing.GetObjectTable().GetObjectOfType(layerId, ObjectType.Layer);

			// Create the appropriate entity object to return to the caller
			if (drawing.Viewports.GetLookupIndex() == 1)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.RegisteredApps.ResolveObjectType(oType, 7, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 2)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.TextStyles.ResolveObjectType(oType, 4, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 3)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Linetypes.ResolveObjectType(oType, 9, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 4)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Layers.ValidateObjectType(oType, 3, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 5)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Layouts.ResolveObjectType(oType, 1, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 6)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Blocks.ResolveType(oType, 8, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 7)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.MLineStyles.ResolveType(oType, 5, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 8)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.DimStyles.FilterByVersion(oType, 2, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 9)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Groups.ResolveObjectType(oType, 6, drawing.Views.GetSortKey()), cursor);
			}

			// Inserts carry the handle of the block they reference
			if (oType == ObjectType.BlockReference || oType == ObjectType.MInsertBlockReference)
			{
				// Optional handles precede the block handle in this order, each read only when its
				// flag marks it present. Skipping one too few or too many would make the block
				// handle wrong.
				if (linetypeFlags == 3)
				{
					reference.ReadValue(strm);
				}
				if (plotStyleFlags == EntityFlags.HandlePresent)
				{
					reference.ReadValue(strm);
				}
				reference.ReadValue(strm);
				eci.SetBlockHandle(reference.GetValue());
			}

			return eci;
		}

		private EntityNode readR2021(ulong offset, EntryCursor cursor)
		{
			byte[] buf;
			BitStream strm;
			int sizeLength, type, handleStreamBits, entityMode, reactorCount;
			bool hasXDictionary, hasColorHandle;
			ulong layerId;
			Layer layer;
			EntityNode eci = null;
			ClassDefinition cdef;
			int eedSize, hasGraphics;
			CompactInteger reference;
			int graphicsSize, i;
			ObjectType oType;
			int linetypeFlags = 0;
			EntityFlags plotStyleFlags = EntityFlags.None;
			int materialFlags = 0;

			// Read the object data block: size, object type and the bit size of the data part
			buf = drawing.GetCore().dwgGetSectionMap().GetChunkData(offset);
			if (buf == null)
				throw new MissingDataException();

			strm = new BitStream(buf);
			strm.ReadCompactInt32WithLength(out sizeLength);
			type = strm.ReadCompactSmallInt();
			oType = drawing.GetObjectTable().ResolveObjectType(type, out cdef);
			handleStreamBits = strm.ReadInt32();
			reference = new CompactInteger();
			reference.ReadValue(strm);

			// Step over the extended data
			eedSize = strm.ReadCompactSmallInt();
			if (eedSize > 0)
			{
				do
				{
					reference.ReadValue(strm);
					strm.SkipBytes(eedSize);
					eedSize = strm.ReadCompactSmallInt();
				} while (eedSize != 0);
			}

			// Step over the graphic data
			hasGraphics = strm.ReadOneBit();
			if (hasGraphics == 1)
			{
				graphicsSize = strm.ReadInt32();
				for (i = 0; i < graphicsSize; i++)
				{
					strm.ReadByte();
				}
			}

			entityMode = strm.ReadTwoBits();
			reactorCount = strm.ReadSmallTagged();
			hasXDictionary = (strm.ReadOneBit() == 0);
			readColor(strm, out hasColorHandle);
			if (oType == ObjectType.BlockReference || oType == ObjectType.MInsertBlockReference)
			{
				strm.ReadDoubleTagged();
				linetypeFlags = strm.ReadTwoBits();
				plotStyleFlags = (EntityFlags)strm.ReadTwoBits();
				// A value of 3 here means a material handle appears later in the handle stream.
				materialFlags = strm.ReadTwoBits();
			}

			// Move on to the handle references
			strm = createHandleStream(handleStreamBits, sizeLength, buf);
			if (entityMode == 0)
			{
				reference.ReadValue(strm);
			}
			for (i = 0; i < reactorCount; i++)
			{
				reference.ReadValue(strm);
			}
			if (hasXDictionary)
			{
				reference.ReadValue(strm);
			}
			if (hasColorHandle)
			{
				reference.ReadValue(strm);
			}
			reference.ReadValue(strm);
			layerId = reference.GetValue();
			layer = (Layer)drawing.GetObjectTable().GetObjectOfType(layerId, ObjectType.Layer);

			// Create the appropriate entity object to return to the caller
			if (drawing.Viewports.GetLookupIndex() == 1)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.RegisteredApps.ResolveObjectType(oType, 7, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 2)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.TextStyles.ResolveObjectType(oType, 4, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 3)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Linetypes.ResolveObjectType(oType, 9, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 4)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Layers.ValidateObjectType(oType, 3, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 5)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Layouts.ResolveObjectType(oType, 1, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 6)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Blocks.ResolveType(oType, 8, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 7)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.MLineStyles.ResolveType(oType, 5, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 8)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.DimStyles.FilterByVersion(oType, 2, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 9)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Groups.ResolveObjectType(oType, 6, drawing.Views.GetSortKey()), cursor);
			}

			// Inserts carry the handle of the block they reference
			if (oType == ObjectType.BlockReference || oType == ObjectType.MInsertBlockReference)
			{
				// This reader adds a material handle, present when materialFlags is 3, between the
				// linetype and plot style handles.
				if (linetypeFlags == 3)
				{
					reference.ReadValue(strm);
				}
				if (materialFlags == 3)
				{
					reference.ReadValue(strm);
				}
				if (plotStyleFlags == EntityFlags.HandlePresent)
				{
					reference.ReadValue(strm);
				}
				reference.ReadValue(strm);
				eci.SetBlockHandle(reference.GetValue());
			}

			return eci;
		}

		private EntityNode readR2024(ulong offset, EntryCursor cursor)
		{
			byte[] buf;
			BitStream strm;
			int objectSize, dataStart, type, handleStreamStart, entityMode, reactorCount;
			bool hasXDictionary, hasColorHandle;
			ulong layerId;
			Layer layer;
			EntityNode eci = null;
			ClassDefinition cdef;
			int eedSize, hasGraphics;
			CompactInteger reference;
			long graphicsSize;
			int i;
			ObjectType oType;
			int linetypeFlags = 0;
			EntityFlags plotStyleFlags = EntityFlags.None;
			int materialFlags = 0;
			int hasFullVisualStyle = 0;
			int hasFaceVisualStyle = 0;
			int hasEdgeVisualStyle = 0;

			// Read the object data block: size, handle stream size and object type
			buf = drawing.GetCore().dwgGetSectionMap().GetChunkData(offset);
			if (buf == null)
				throw new MissingDataException();

			strm = new BitStream(buf);
			int sizeLength;
			objectSize = strm.ReadCompactInt32WithLength(out sizeLength);
			int handleSizeLength;
			int handleStreamSize = (int)strm.ReadVarUInt64WithLength(out handleSizeLength);
			// The object data starts after the two size fields, and the handle stream fills the
			// last handleStreamSize bits of the object. For example, objectSize 100,
			// handleStreamSize 200, sizeLength 2 and handleSizeLength 1 give a start at bit 600,
			// which createHandleStream opens at byte 75 + 3 = 78.
			dataStart = sizeLength + handleSizeLength;
			handleStreamStart = objectSize * 8 - handleStreamSize;
			type = strm.ReadTaggedInt();
			oType = drawing.GetObjectTable().ResolveObjectType(type, out cdef);
			reference = new CompactInteger();
			reference.ReadValue(strm);

			// Step over the extended data
			eedSize = strm.ReadCompactSmallInt();
			if (eedSize > 0)
			{
				do
				{
					reference.ReadValue(strm);
					strm.SkipBytes(eedSize);
					eedSize = strm.ReadCompactSmallInt();
				} while (eedSize != 0);
			}

			// Step over the graphic data
			hasGraphics = strm.ReadOneBit();
			if (hasGraphics == 1)
			{
				graphicsSize = strm.ReadCompactInt64();
				for (i = 0; i < graphicsSize; i++)
				{
					strm.ReadByte();
				}
			}

			entityMode = strm.ReadTwoBits();
			reactorCount = strm.ReadSmallTagged();
			hasXDictionary = (strm.ReadOneBit() == 0);
			readColor(strm, out hasColorHandle);
			if (oType == ObjectType.BlockReference || oType == ObjectType.MInsertBlockReference)
			{
				strm.ReadDoubleTagged();
				linetypeFlags = strm.ReadTwoBits();
				plotStyleFlags = (EntityFlags)strm.ReadTwoBits();
				materialFlags = strm.ReadTwoBits();
				// An extra byte is skipped here, and three flag bits follow that say which visual
				// style handles come later.
				strm.ReadByte();
				hasFullVisualStyle = strm.ReadOneBit();
				hasFaceVisualStyle = strm.ReadOneBit();
				hasEdgeVisualStyle = strm.ReadOneBit();
			}

			// Move on to the handle references
			strm = createHandleStream(handleStreamStart, dataStart, buf);
			if (entityMode == 0)
			{
				reference.ReadValue(strm);
			}
			for (i = 0; i < reactorCount; i++)
			{
				reference.ReadValue(strm);
			}
			if (hasXDictionary)
			{
				reference.ReadValue(strm);
			}
			if (hasColorHandle)
			{
				reference.ReadValue(strm);
			}
			reference.ReadValue(strm);
			layerId = reference.GetValue();
			layer = (Layer)drawing.GetObjectTable().GetObjectOfType(layerId, ObjectType.Layer);

			// Create the appropriate entity object to return to the caller
			if (drawing.Viewports.GetLookupIndex() == 1)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.RegisteredApps.ResolveObjectType(oType, 7, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 2)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.TextStyles.ResolveObjectType(oType, 4, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 3)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Linetypes.ResolveObjectType(oType, 9, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 4)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Layers.ValidateObjectType(oType, 3, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 5)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Layouts.ResolveObjectType(oType, 1, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 6)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Blocks.ResolveType(oType, 8, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 7)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.MLineStyles.ResolveType(oType, 5, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 8)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.DimStyles.FilterByVersion(oType, 2, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 9)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Groups.ResolveObjectType(oType, 6, drawing.Views.GetSortKey()), cursor);
			}

			// Inserts carry the handle of the block they reference
			if (oType == ObjectType.BlockReference || oType == ObjectType.MInsertBlockReference)
			{
				// The three visual style handles follow the plot style handle, each present when
				// its flag bit was 1.
				if (linetypeFlags == 3)
				{
					reference.ReadValue(strm);
				}
				if (materialFlags == 3)
				{
					reference.ReadValue(strm);
				}
				if (plotStyleFlags == EntityFlags.HandlePresent)
				{
					reference.ReadValue(strm);
				}
				if (hasFullVisualStyle != 0)
				{
					reference.ReadValue(strm);
				}
				if (hasFaceVisualStyle != 0)
				{
					reference.ReadValue(strm);
				}
				if (hasEdgeVisualStyle != 0)
				{
					reference.ReadValue(strm);
				}
				reference.ReadValue(strm);
				eci.SetBlockHandle(reference.GetValue());
			}

			return eci;
		}

		private EntityNode readR2027(ulong offset, EntryCursor cursor)
		{
			byte[] buf;
			BitStream strm;
			int objectSize, dataStart, type, handleStreamStart, entityMode, reactorCount;
			bool hasXDictionary, hasColorHandle;
			ulong layerId;
			Layer layer;
			EntityNode eci = null;
			ClassDefinition cdef;
			int eedSize, hasGraphics;
			CompactInteger reference;
			long graphicsSize;
			int i;
			ObjectType oType;
			int linetypeFlags = 0;
			EntityFlags plotStyleFlags = EntityFlags.None;
			int materialFlags = 0;
			int hasFullVisualStyle = 0;
			int hasFaceVisualStyle = 0;
			int hasEdgeVisualStyle = 0;

			// Read the object data block: size, handle stream size and object type
			buf = drawing.GetCore().dwgGetSectionMap().GetChunkData(offset);
			if (buf == null)
				throw new MissingDataException();

			strm = new BitStream(buf);
			int sizeLength;
			objectSize = strm.ReadCompactInt32WithLength(out sizeLength);
			int handleSizeLength;
			int handleStreamSize = (int)strm.ReadVarUInt64WithLength(out handleSizeLength);
			// Same layout as readR2024: the data begins after both size fields and the handle
			// stream takes the final handleStreamSize bits.
			dataStart = sizeLength + handleSizeLength;
			handleStreamStart = objectSize * 8 - handleStreamSize;
			type = strm.ReadTaggedInt();
			oType = drawing.GetObjectTable().ResolveObjectType(type, out cdef);
			reference = new CompactInteger();
			reference.ReadValue(strm);

			// Step over the extended data
			eedSize = strm.ReadCompactSmallInt();
			if (eedSize > 0)
			{
				do
				{
					reference.ReadValue(strm);
					strm.SkipBytes(eedSize);
					eedSize = strm.ReadCompactSmallInt();
				} while (eedSize != 0);
			}

			// Step over the graphic data
			hasGraphics = strm.ReadOneBit();
			if (hasGraphics == 1)
			{
				graphicsSize = strm.ReadCompactInt64();
				for (i = 0; i < graphicsSize; i++)
				{
					strm.ReadByte();
				}
			}

			entityMode = strm.ReadTwoBits();
			reactorCount = strm.ReadSmallTagged();
			hasXDictionary = (strm.ReadOneBit() == 0);
			// This reader steps over one more bit before the colour so that the following fields
			// stay aligned.
			strm.ReadOneBit();
			readColor(strm, out hasColorHandle);
			if (oType == ObjectType.BlockReference || oType == ObjectType.MInsertBlockReference)
			{
				strm.ReadDoubleTagged();
				linetypeFlags = strm.ReadTwoBits();
				plotStyleFlags = (EntityFlags)strm.ReadTwoBits();
				materialFlags = strm.ReadTwoBits();
				strm.ReadByte();
				hasFullVisualStyle = strm.ReadOneBit();
				hasFaceVisualStyle = strm.ReadOneBit();
				hasEdgeVisualStyle = strm.ReadOneBit();
			}

			// Move on to the handle references
			strm = createHandleStream(handleStreamStart, dataStart, buf);
			if (entityMode == 0)
			{
				reference.ReadValue(strm);
			}
			for (i = 0; i < reactorCount; i++)
			{
				reference.ReadValue(strm);
			}
			if (hasXDictionary)
			{
				reference.ReadValue(strm);
			}
			if (hasColorHandle)
			{
				reference.ReadValue(strm);
			}
			reference.ReadValue(strm);
			layerId = reference.GetValue();
			layer = (Layer)drawing.GetObjectTable().GetObjectOfType(layerId, ObjectType.Layer);

			// Create the appropriate entity object to return to the caller
			if (drawing.Viewports.GetLookupIndex() == 1)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.RegisteredApps.ResolveObjectType(oType, 7, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 2)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.TextStyles.ResolveObjectType(oType, 4, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 3)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Linetypes.ResolveObjectType(oType, 9, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 4)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Layers.ValidateObjectType(oType, 3, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 5)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Layouts.ResolveObjectType(oType, 1, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 6)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Blocks.ResolveType(oType, 8, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 7)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.MLineStyles.ResolveType(oType, 5, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 8)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.DimStyles.FilterByVersion(oType, 2, drawing.Views.GetSortKey()), cursor);
			}
			else if (drawing.Viewports.GetLookupIndex() == 9)
			{
				eci = new ChainedEntity(offset, layer.Name, drawing.Groups.ResolveObjectType(oType, 6, drawing.Views.GetSortKey()), cursor);
			}

			// Inserts carry the handle of the block they reference
			if (oType == ObjectType.BlockReference || oType == ObjectType.MInsertBlockReference)
			{
				if (linetypeFlags == 3)
				{
					reference.ReadValue(strm);
				}
				if (materialFlags == 3)
				{
					reference.ReadValue(strm);
				}
				if (plotStyleFlags == EntityFlags.HandlePresent)
				{
					reference.ReadValue(strm);
				}
				if (hasFullVisualStyle != 0)
				{
					reference.ReadValue(strm);
				}
				if (hasFaceVisualStyle != 0)
				{
					reference.ReadValue(strm);
				}
				if (hasEdgeVisualStyle != 0)
				{
					reference.ReadValue(strm);
				}
				reference.ReadValue(strm);
				eci.SetBlockHandle(reference.GetValue());
			}

			return eci;
		}

		private Color readColor(BitStream strm, out bool byBlock)
		{
			int enc;
			uint rgb;

			Color tmp = null;
			byBlock = false;
			enc = strm.ReadCompactSmallInt();
			// When bit 0x8000 is clear, enc itself is a colour index. With 0x8000 set and 0x4000
			// clear, a true colour follows, keeping the low 24 bits of the value and the low byte
			// of enc. With both bits set, the value is skipped, null is returned, and byBlock
			// tells the caller the handle stream holds one extra handle.
			if ((enc & 0x8000) == 0)
			{
				tmp = new Color();
				tmp.SetColorIndex(enc);
				byBlock = false;
			}
			else if ((enc & 0x4000) == 0)
			{
				rgb = (uint)strm.ReadSmallTagged();
				tmp = new Color();
				tmp.SetTrueColor((rgb & 0xffffffU), (enc & 0xff));
				byBlock = false;
			}
			else
			{
				strm.ReadSmallTagged();
				byBlock = true;
			}

			// Bit 0x2000 flags one more value, which is read only to step over it.
			if ((enc & 0x2000) != 0)
			{
				strm.ReadSmallTagged();
			}
			return tmp;
		}

		/// <summary>
		/// Opens a stream at the handle data. offset is a bit position and size is a byte count
		/// added after it. For example, offset 1234 with size 2 gives byte 154 remainder 2, so the
		/// stream opens at byte 156 and then skips 2 bits.
		/// </summary>
		private BitStream createHandleStream(int offset, int size, byte[] entityData)
		{
			BitStream streamClass = null;
			int tmpByte;
			int tmpBit;

			tmpByte = System.Math.DivRem(offset, 8, out tmpBit);
			tmpByte += size;

			streamClass = new BitStream(entityData, tmpByte);
			for (int j = 0; j < tmpBit; j++)
			{
				streamClass.ReadOneBit();
			}

			return streamClass;
		}

		#region List object adjustment methods
		/// <summary>Filters the BlockEntityCollectionItem to be a layer eligible.</summary>
		/// <param name="eco">A BlockEntityCollectionItem to be processed.</param>
		/// <returns><b>TRUE</b> if the entity is being filtered ON, otherwise <b>FALSE</b>.</returns>
		private bool filterEC(EntityNode eco)
		{
			bool isEligible;

			// An entity passes only when both tests pass. The type test runs only after the layer
			// test succeeds.
			if (filterByEntityLayer(eco))
			{
				if (filterByEntityType(eco))
				{
					isEligible = true;
				}
				else
				{
					isEligible = false;
				}
			}
			else
			{
				isEligible = false;
			}

			return isEligible;
		}

		/// <summary>Filters the layer for the entity.</summary>
		/// <param name="eco">A BlockEntityCollectionItem to be processed.</param>
		/// <returns><b>TRUE</b> if the layer is being filtered ON, otherwise <b>FALSE</b>.</returns>
		private bool filterByEntityLayer(EntityNode eco)
		{
			bool isEligible;

			// Any method other than Inclusive or Exclusive, such as ReturnAll, turns the layer
			// test off.
			if ((layerFilter != FilterMethod.Inclusive) &&
				 (layerFilter != FilterMethod.Exclusive))
			{
				// The layer filter isn't being utilised so it's always considered on
				isEligible = true;
			}
			else
			{
				bool onLayer;
				onLayer = entityIsOnLayer(eco);
				if (layerFilter == FilterMethod.Inclusive)
				{
					// The filter is being used for a ReturnMatching selection
					if (onLayer)
					{
						isEligible = true;
					}
					else
					{
						isEligible = false;
					}
				}
				else
				{
					// The filter is being used for a ReturnAllButMatching selection
					if (onLayer)
					{
						isEligible = false;
					}
					else
					{
						isEligible = true;
					}
				}
			}

			return isEligible;
		}

		/// <summary>Provides layer check for both entities and block entities.</summary>
		/// <param name="eco">The entity being tested.</param>
		/// <returns><b>TRUE</b> if the entity, or for an insert one of its block's children, exists on one of the filtered layers, otherwise <b>FALSE</b>.</returns>
		private bool entityIsOnLayer(EntityNode eco)
		{
			bool onFilteredLayer;

			// An insert counts as on a filtered layer when its own layer is listed or when any
			// entity inside its block, at any depth, is. With Exclusive this drops inserts that
			// merely contain a listed layer, not only those placed on one.
			onFilteredLayer = isListed(eco.GetLayerName());
			if (eco.GetObjectType() == ObjectType.BlockReference || eco.GetObjectType() == ObjectType.MInsertBlockReference)
			{
				if (!onFilteredLayer)
				{
					onFilteredLayer = blockEntityIsOnLayer(eco);
				}
			}

			return onFilteredLayer;
		}

		private bool isListed(string layerName)
		{
			bool found = false;
			// layerList must be non-null whenever layerFilter is Inclusive or Exclusive. The match
			// uses string ==, which is ordinal and case-sensitive.
			for (int j = 0; j < layerList.Count; j++)
			{
				if (layerName == layerList[j])
				{
					found = true;
					break;
				}
			}

			return found;
		}

		/// <summary>Tests if a Block as a child is on one of the filtered layers </summary>
		/// <returns><b>TRUE</b> if a block child exists on one of the filtered list of layers, otherwise <b>FALSE</b>.</returns>
		private bool blockEntityIsOnLayer(EntityNode eco)
		{
			// The flag and path are reset before each top-level descent, so nothing carries over
			// from a previously tested entity.
			blockEntityIsOnLayer_flag = false;
			blockEntityIsOnLayer_path.Clear();
			blockEntityIsOnLayer(eco, eco.GetLayerName());
			return blockEntityIsOnLayer_flag;
		}

		/// <summary>Descends Block/Child structure testing layer existence.</summary>
		/// <param name="parent">The potential Insert Block to test.</param>
		/// <param name="layerName">The layer name inherited from the parent.</param>
		private void blockEntityIsOnLayer(EntityNode parent, string layerName)
		{
			ulong blockHandle = parent.GetBlockHandle();
			// The path holds the blocks being descended right now. A block that references itself,
			// directly or through other blocks, returns here instead of recursing without end. The
			// handle is removed on exit, so the same block reached down a different branch is
			// still searched.
			if (!blockEntityIsOnLayer_path.Add(blockHandle))
			{
				// The block is already being descended on this path, so its children are covered there
				return;
			}

			List<EntityNode> list = getChildrenOfParent(parent);
			for (int i = 0; i < list.Count; ++i)
			{
				if ((list[i].GetObjectType() == ObjectType.BlockReference) || (list[i].GetObjectType() == ObjectType.MInsertBlockReference))
				{
					// A nested insert whose layer equals the name StringLookup returns passes the
					// enclosing layer name on to its children. Any other layer replaces that name
					// for the nested descent.
					if (list[i].GetLayerName() == StringLookup.GetString(-704703685))
					{
						blockEntityIsOnLayer(list[i], layerName);
					}
					else
					{
						blockEntityIsOnLayer(list[i], list[i].GetLayerName());
					}
				}
				else
				{
					bool onFilteredLayer;
					// Children on that same name are tested against the layer inherited from the
					// enclosing insert rather than their own.
					if (list[i].GetLayerName() == StringLookup.GetString(-704703685))
					{
						onFilteredLayer = isListed(layerName);
					}
					else
					{
						onFilteredLayer = isListed(list[i].GetLayerName());
					}

					if (onFilteredLayer)
					{
						// The result goes into a shared flag because the search is recursive. The
						// break leaves only this level, and the caller reads the flag after the
						// whole descent.
						blockEntityIsOnLayer_flag = true;
						break;
					}
				}
			}

			blockEntityIsOnLayer_path.Remove(blockHandle);
		}
		#endregion

		#region Entity type (ForeignData) adjustment methods
		/// <summary>Tests if the entity is eligible according to the selction filtering method.</summary>
		/// <param name="eco">The entity being tested.</param>
		/// <returns><B>TRUE</B> if the entity type complies with the selection filter, otherwise <B>FALSE</B>.</returns>
		private bool filterByEntityType(EntityNode eco)
		{
			bool isEligible;

			// Unknown types are rejected even when no type filter is set, so they never appear in
			// any selection.
			if (eco.GetObjectType() == ObjectType.Unknown)
			{
				isEligible = false;
				return isEligible;
			}

			if ((entityFilter != FilterMethod.Inclusive) && (entityFilter != FilterMethod.Exclusive))
			{
				isEligible = true;
				return isEligible;
			}

			bool isFound;
			isFound = isListed(eco.GetObjectType());

			if (entityFilter == FilterMethod.Inclusive)
			{
				// The filter is being used for Select/NextPage/PrevPage enumeration of matching entities
				if (isFound)
				{
					isEligible = true;
				}
				else
				{
					isEligible = false;
				}
			}
			else
			{
				// The filter is being used for the "AllBut" selection process
				if (isFound)
				{
					isEligible = false;
				}
				else
				{
					isEligible = true;
				}
			}

			return isEligible;
		}

		private bool isListed(ObjectType eType)
		{
			bool found = false;
			// entityList must be non-null whenever entityFilter is Inclusive or Exclusive.
			for (int j = 0; j < entityList.Count; j++)
			{
				if (eType == entityList[j])
				{
					found = true;
					break;
				}
			}

			return found;
		}
		#endregion

		#region Child entity algorithms
		/// <summary>Retrieves a list of child entities that belong to the given parent entity.</summary>
		/// <param name="parent">An insert entity whose block is to be enumerated.</param>
		/// <returns>The entities of the inserted block.</returns>
		private List<EntityNode> getChildrenOfParent(EntityNode parent)
		{
			List<EntityNode> list = null;

			if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R15)
			{
				list = getChildrenOfParentR12(parent);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R18)
			{
				list = getChildrenOfParentR2000(parent);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R21)
			{
				list = getChildrenOfParentR2000(parent);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R24)
			{
				list = getChildrenOfParentR2000(parent);
			}
			else if (drawing.GetCore().dwgGetFileFormatVersion() == FileVersion.R27)
			{
				list = getChildrenOfParentR2000(parent);
			}

			return list;
		}

		/// <summary>Gets the child entities of the given parent entity by following the block's entity chain.</summary>
		/// <param name="parent">An insert entity whose block is to be enumerated.</param>
		/// <returns>The entities of the inserted block.</returns>
		private List<EntityNode> getChildrenOfParentR12(EntityNode parent)
		{
			List<EntityNode> list = null;
			Block insertBlock;
			EntityNode first = null;

			list = new List<EntityNode>();
			insertBlock = (Block)drawing.GetObjectTable().GetObjectOfType(parent.GetBlockHandle(), ObjectType.Block);
			if (!((insertBlock.GetOwnerHandle() == 0) || (insertBlock.GetExtensionDictionaryHandle() == 0)))
			{
				// readR12 ignores the cursor argument, so null is passed.
				first = read(insertBlock.GetOwnerHandle(), null);
				list.Add(first);

				while (true)
				{
					if (first.GetHandle() == insertBlock.GetExtensionDictionaryHandle())
					{
						break;
					}

					first = read(first.GetNextHandle(), null);
					list.Add(first);
				}
			}

			return list;
		}

		/// <summary>Gets the child entities of the given parent entity through a cursor over the block's entity handles.</summary>
		/// <param name="parent">An insert entity whose block is to be enumerated.</param>
		/// <returns>The entities of the inserted block.</returns>
		private List<EntityNode> getChildrenOfParentR2000(EntityNode parent)
		{
			List<EntityNode> list = null;
			EntityNode first = null;

			list = new List<EntityNode>();
			// Each inserted block gets its own cursor, so layer tests made during paging never
			// move the main entityCursor and the page walk stays in place.
			EntryCursor cursor = new EntryCursor(drawing, parent.GetBlockHandle());
			cursor.Reset();
			if (cursor.GetCount() > 0)
			{
				first = read(cursor.ReadNextHandle(), cursor);
				list.Add(first);

				// The first read already consumed one handle, so the loop reads GetCount - 1 more,
				// giving exactly GetCount children.
				for (int i = 1; i < cursor.GetCount(); i++)
				{
					first = read(first.GetNextHandle(), cursor);
					list.Add(first);
				}
			}

			return list;
		}
		#endregion

		/// <summary>
		/// Node of a chain whose next handle is fixed when read, so walking it does not depend on
		/// any cursor. blockHandle stays 0 unless SetBlockHandle is called.
		/// </summary>
		private sealed class LegacyEntity : EntityNode
		{
			private ulong offset;
			private ulong next;
			private string layerName;
			private ObjectType objectType;
			private ulong blockHandle;
			public LegacyEntity(ulong offset, ulong next, string layerName, ObjectType objectType)
			{
				this.offset = offset;
				this.next = next;
				this.layerName = layerName;
				this.objectType = objectType;
			}

			internal override ulong GetHandle()
			{
				return this.offset;
			}

			internal override ulong GetNextHandle()
			{
				return this.next;
			}

			internal override string GetLayerName()
			{
				return this.layerName;
			}

			internal override ObjectType GetObjectType()
			{
				return this.objectType;
			}

			internal override ulong GetBlockHandle()
			{
				return this.blockHandle;
			}

			internal override void SetBlockHandle(ulong handle)
			{
				this.blockHandle = handle;
			}
		}

		/// <summary>
		/// Node whose successor comes from the cursor it was read with, so walks must follow cursor
		/// order.
		/// </summary>
		private sealed class ChainedEntity : EntityNode
		{
			private ulong offset;
			private string layerName;
			private ObjectType objectType;
			private EntryCursor entityCollection;
			private ulong blockHandle;
			public ChainedEntity(ulong offset, string layerName, ObjectType objectType, EntryCursor entityCollection)
			{
				this.offset = offset;
				this.layerName = layerName;
				this.objectType = objectType;
				this.entityCollection = entityCollection;
			}

			internal override ulong GetHandle()
			{
				return this.offset;
			}

			// The next handle is the cursor's next entry, so each call moves the cursor on.
			internal override ulong GetNextHandle()
			{
				// Reading the next handle advances the shared cursor. A ChainedEntity therefore
				// yields its true successor only while the cursor sits just after it, and a second
				// call skips an entity.
				return this.entityCollection.ReadNextHandle();
			}

			internal override string GetLayerName()
			{
				return this.layerName;
			}

			internal override ObjectType GetObjectType()
			{
				return this.objectType;
			}

			internal override ulong GetBlockHandle()
			{
				return this.blockHandle;
			}

			internal override void SetBlockHandle(ulong handle)
			{
				this.blockHandle = handle;
			}
		}
	}
}
