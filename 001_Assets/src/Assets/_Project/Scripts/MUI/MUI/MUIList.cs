/*
 * A scrollable list that keeps its elements under a generated child object ("ListParent") and
 * moves that object to scroll them all together. A MUIMultiBounds on that object tracks the
 * elements' combined bounds. Pointer events in DoEvent start and end a drag, and Update then moves
 * the parent each playing frame. Vertical lists scroll freely, with momentum, drag and a spring
 * bounce-back past the box edges. Horizontal lists page: a release may step pageIndex, then a
 * spring drives pageSnapOffset to zero, and pill images show the current page. Init, called from
 * Start, must run before pills exist; ForceDrag switches horizontal lists to an autoscroll that
 * wraps end elements around.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MUIMultiBounds))]
[RequireComponent(typeof(MUIDepthSpacer))]
[ExecuteInEditMode]
[RequireComponent(typeof(BoxCollider))]
public class MUIList : MUIElement
{
    /// <summary>
    /// Multiplies the frame time used as the divisor when drag velocity is measured, so the stored
    /// velocity is a quarter of the raw pointer speed in world units per second.
    /// </summary>
    private const float MOBILE_SENSITIVITY_REDUCTION_FACTOR = 4.0f;
    /// <summary>
    /// Spring stiffness shared by page snapping and edge bounce-back; springDampening below is
    /// 2*sqrt(200), about 28.3, which is critical damping for a unit mass.
    /// </summary>
    const float springForce = 200.0f;

    public BoxCollider boxCollider;
    MUIMultiBounds _boundsObject;
    /// <summary>
    /// Lazily creates the list parent and its MUIMultiBounds, so callers get a non-null object even
    /// when Init has not run yet (for example in edit mode).
    /// </summary>
    MUIMultiBounds boundsObject
    {
        get
        {
            if (_boundsObject == null)
            {
                CreateListParent();
            }
            return _boundsObject;
        }
    }

    public MUIListDirection scrollDirection = MUIListDirection.Vertical;

    public float width = 5.0f;
    public float height = 5.0f;

    /// <summary>
    /// One velocity along the scroll axis shared by drag, momentum, spring and autoscroll; in the
    /// momentum phase a positive value moves the list right/up, while autoscroll subtracts it, so
    /// there positive moves the list left.
    /// </summary>
    float scrollVel = 0.0f;
    

    /// <summary>
    /// While dragging, each frame keeps (SmoothingFrames-1)/SmoothingFrames of the previous
    /// velocity, 4/5 with the value 5.
    /// </summary>
    int SmoothingFrames = 5;

    /// <summary>
    /// Deceleration after release has a term proportional to velocity (linearDrag) and a term
    /// invLinearDrag/velocity that grows as velocity nears zero, pushing it to a stop.
    /// </summary>
    float linearDrag = 1.0f;
    float invLinearDrag = 10.0f;
    float springDampening = 2.0f * Mathf.Sqrt(springForce);
    /// <summary>
    /// Distance from the rest position below which a spring snaps and stops; ResetDefaultValues
    /// sets it back to 0.01 even though it is public.
    /// </summary>
    public float snappingThresh = 0.01f;

    /// <summary>
    /// Captured as -pageSnapOffset when a press starts, so a drag begun mid-snap continues from the
    /// distance still left to travel.
    /// </summary>
    float initialPageDragOffset = 0.0f;
    /// <summary>
    /// Horizontal distance the parent has moved from the current page's rest position during the
    /// drag; its sign picks the page direction on release.
    /// </summary>
    float pageDragOffset = 0.0f;
    /// <summary>
    /// Remaining distance the page spring must cover; the spring lowers it by scrollVel*dt each
    /// frame until it is within snappingThresh.
    /// </summary>
    float pageSnapOffset = 0.0f;
    int pageIndex = 0;
    float pageSnapPct = 0.4f; //percent of the page to snap to the next page. (everything left of this % will snap to page left of this)
    /// <summary>
    /// Release velocity beyond which a page turns even if the drag was shorter than the snap
    /// distance.
    /// </summary>
    float pageTurnVelThreshold = 10.0f;

    public float pillSpacing = 0.0f;

    public Vector2 pillOffset = Vector2.zero;
    /// <summary>
    /// Raised with the new page index after a release turns the page and from PrepareListClean on
    /// horizontal lists.
    /// </summary>
    public event System.Action<int> MUIListPageChanged;

    /// <summary>
    /// Prefabs are looked up by the public names in Init through AssetManager and are also passed
    /// back to Pool when pills are destroyed.
    /// </summary>
    private Transform pillFilledPrefab = null;
    public string pillFilledPrefabName = string.Empty;

    private Transform pillEmptyPrefab = null;
    public string pillEmptyPrefabName = string.Empty;

    MUIImage filledPill = null;
    /// <summary>
    /// Holds one entry per page except the current one; entries stay null when no empty-pill prefab
    /// is loaded, so the count still matches the page count.
    /// </summary>
    List<MUIImage> emptyPills = new List<MUIImage>();

    /// <summary>
    /// Parent of all list elements; scrolling only ever moves this object, never the elements one
    /// by one, except when they are wrapped.
    /// </summary>
    GameObject listParent;
    bool isInitialized = false;

    /// <summary>
    /// Restores every motion and paging value to its start state; called once by Init and again by
    /// Clear so a refilled list starts at page 0 with no leftover velocity.
    /// </summary>
    void ResetDefaultValues()
    {
        scrollVel = 0.0f;
        
        SmoothingFrames = 5;

        linearDrag = 1.0f;
        invLinearDrag = 10.0f;
        springDampening = 2.0f * Mathf.Sqrt(springForce);
        snappingThresh = 0.01f;
        
        initialPageDragOffset = 0.0f;
        pageDragOffset = 0.0f;
        pageSnapOffset = 0.0f;

        pageIndex = 0;
        pageSnapPct = 0.4f;
        pageTurnVelThreshold = 10.0f;
    }

    /// <summary>
    /// True from MouseDown or DragBegin until MouseUp or DragEnd; while set, Update follows the
    /// pointer instead of running momentum or springs.
    /// </summary>
    bool dragging = false;
    Vector3 lastMouseLoc;
    /// <summary>
    /// The drag places the parent at initialElementPosition plus the total pointer movement since
    /// the press, rather than adding per-frame deltas, so rounding does not accumulate.
    /// </summary>
    Vector3 initialMouseLoc;
    Vector3 initialElementPosition;
    /// <summary>
    /// Rest position of the parent at page 0, written by ResetListParent; SetPage measures page
    /// offsets from it.
    /// </summary>
    Vector3 initialListPosition;
    bool autoscroll = false;
    /// <summary>
    /// Collider width of the last horizontally added element; used as the wrap threshold in
    /// autoscroll and as the bounds shift when an element is wrapped.
    /// </summary>
    float buttonWidth;

    /// <summary>
    /// Updates drag state, then passes the event on to the base element. A press zeroes scrollVel
    /// so touching a moving list stops it. A release on a horizontal list decides the page turn.
    /// </summary>
    public override bool DoEvent(MUIEvent ev)
    {
        switch (ev)
        {
            case MUIEvent.MouseDown:
                scrollVel = 0.0f;
                lastMouseLoc = MUISystem.instance.camera.ScreenToWorldPoint(InputEx.mousePosition);
                initialMouseLoc = MUISystem.instance.camera.ScreenToWorldPoint(InputEx.mousePosition);

                initialElementPosition = listParent.transform.position;

                initialPageDragOffset = -pageSnapOffset;

                dragging = true;
                break;
            case MUIEvent.DragBegin:
                initialPageDragOffset = -pageSnapOffset;
                dragging = true;
                break;
            case MUIEvent.MouseUp:
            case MUIEvent.DragEnd:

                // Example: the current page's extent x is 2, so pageSnapMin is 0.8. A drag right
                // by 1.0 passes it, so with a previous page of extent 2, pageSnapOffset becomes
                // -1+2+2 = 3 and the spring carries the list 3 more units right.
                if (scrollDirection == MUIListDirection.Horizontal)
                {
                    Vector3 pageSize = boundsObject.GetExtentsForObject(pageIndex);
                    float pageSnapMin = pageSize.x * pageSnapPct;

                    // Default result when no page turn happens: the spring pulls the list back by
                    // exactly the dragged distance.
                    pageSnapOffset = -pageDragOffset;

                    if (pageDragOffset > 0.0f)
                    {
                        if (pageDragOffset > pageSnapMin || scrollVel > pageTurnVelThreshold)
                        {
                            // Page 0 has no previous page, so the list snaps back instead.
                            if (pageIndex > 0)
                            {
                                pageSnapOffset = -pageDragOffset + pageSize.x + boundsObject.GetExtentsForObject(pageIndex - 1).x;
                                pageIndex--;


                                UpdatePagePills();

                                if (MUIListPageChanged != null)
                                    MUIListPageChanged(pageIndex);
                            }
                        }
                    }
                    else if (pageDragOffset < 0.0f)
                    {   
                        if(pageDragOffset < -pageSnapMin || scrollVel < -pageTurnVelThreshold)
                        {
                            // The last page has no next page, so the list snaps back instead.
                            if (pageIndex < boundsObject.boundsObjects.Count - 1)
                            {
                                pageSnapOffset = -pageDragOffset - pageSize.x - boundsObject.GetExtentsForObject(pageIndex + 1).x;
                                pageIndex++;

                                UpdatePagePills();

                                if (MUIListPageChanged != null)
                                    MUIListPageChanged(pageIndex);
                            }
                        }
                    }

                    // Zeroing here makes the page spring start from rest; vertical lists keep the
                    // release velocity for their momentum phase.
                    scrollVel = 0.0f;
                }

                
                dragging = false;
                break;
        }

        return base.DoEvent(ev);
    }
    
    /// <summary>
    /// Counts the elements added through AddListElement, in the order they were added.
    /// </summary>
    public int GetDynamicLength()
    {
        return boundsObject.boundsObjects.Count;
    }

    public GameObject GetDynamicElement(int index)
    {
        return boundsObject.boundsObjects[index];
    }

    public void AddListElement(GameObject newListElement)
    {
        // The flag passed to AddBoundsObject is true only for vertical lists.
        boundsObject.AddBoundsObject(newListElement, (scrollDirection == MUIListDirection.Vertical));

        // Each horizontal element with a collider overwrites buttonWidth, so the last one added
        // sets the width used for wrapping.
        if (scrollDirection == MUIListDirection.Horizontal && newListElement.collider != null)
        {
            buttonWidth = newListElement.collider.bounds.size.x;
        }
    }

    /// <summary>
    /// Brings a selected element into view. A horizontal list jumps to the page at the element's
    /// index. A vertical list is shifted just enough that the element's top or bottom edge lines up
    /// with the list collider's edge.
    /// </summary>
    public void PrepareListClean(GameObject selectedListElement)
    {
        // Bounds are refreshed first so the selected element's position reflects any earlier
        // moves.
        boundsObject.Update();

        if (selectedListElement != null && boundsObject.boundsObjects.Count > 1)
        {
            int selectedElementIndex = boundsObject.boundsObjects.FindIndex(s => s == selectedListElement);
            Bounds selectedElementBounds = MUIMultiBounds.GetBoundsFromObject(boundsObject.boundsObjects[selectedElementIndex]);
                
            if (scrollDirection == MUIListDirection.Horizontal)
            {
                SetPage(selectedElementIndex);
                
                // Raised even when SetPage found the list already on that page and changed
                // nothing.
                if (MUIListPageChanged != null)
                    MUIListPageChanged(selectedElementIndex);

            }
            else
            {
                float elementTop = selectedElementBounds.center.y + selectedElementBounds.extents.y;
                float elementBottom = selectedElementBounds.center.y - selectedElementBounds.extents.y;

                float listTop = collider.bounds.center.y + collider.bounds.extents.y;
                float listBottom = collider.bounds.center.y - collider.bounds.extents.y;

                // Example: element top at 3.5 and list top at 3.0, so the parent moves down 0.5;
                // an element that is already fully visible causes no movement.
                if (elementTop > listTop)
                {
                    listParent.transform.position = new Vector3(listParent.transform.position.x, listParent.transform.position.y + listTop - elementTop, listParent.transform.position.z);
                }
                else if (elementBottom < listBottom)
                {
                    listParent.transform.position = new Vector3(listParent.transform.position.x, listParent.transform.position.y + listBottom - elementBottom, listParent.transform.position.z);
                }
            }
        }

        // Refreshes the bounds after the possible move so later reads of the bounds see the new
        // position.
        boundsObject.Update();
    }

    /// <summary>
    /// Lays out a horizontal list around a selected element. It first shifts the parent left so the
    /// selection lands at the start. Then it centres content narrower than the box, or wraps
    /// elements from one end to the other until both box edges are covered. The box edges come from
    /// boxCollider.center and extents.
    /// </summary>
    public void PrepareList(GameObject selectedListElement)
    {
        boundsObject.Update();

        float boxLeft = boxCollider.center.x - boxCollider.extents.x;
        float boxRight = boxCollider.center.x + boxCollider.extents.x;
        float boxWidth = boxRight - boxLeft;

        if (selectedListElement != null && boundsObject.boundsObjects.Count > 1)
        {
            // The spacing between the first two element centres is used as the step for every
            // element, which needs at least two elements; the Count > 1 guard ensures that.
            int selectedElementIndex = boundsObject.boundsObjects.FindIndex(s => s == selectedListElement);
                                                                             
            //shift the list to the selected element using the spacing between the first two colliders,
            //since we only care about collider width
            float elementWidth = boundsObject.boundsObjects[1].collider.bounds.center.x - boundsObject.boundsObjects[0].collider.bounds.center.x;
            float initialWidthOffset = boundsObject.boundsObjects[0].collider.bounds.extents.x; // subtract left edge

            // Example: spacing 1.5, selected index 2 and first extent 0.7 move the parent left by
            // 1.5*2+0.7 = 3.7.
            listParent.transform.position -= Vector3.right * (elementWidth * (selectedElementIndex) + initialWidthOffset);

            // Refresh so the width and edge checks below use the shifted bounds.
            boundsObject.Update();
        }

        float boundsLeft = boundsObject.bounds.center.x - boundsObject.bounds.extents.x;
        float boundsRight = boundsObject.bounds.center.x + boundsObject.bounds.extents.x;
        float boundsWidth = boundsRight - boundsLeft;
        if (boundsWidth <= boxWidth)
        {
            //the list is not large enough to fill the box
            listParent.transform.position += Vector3.right * (boxCollider.center.x - boundsObject.bounds.center.x);
        }
        else
        {
            //fill the box
            while (boundsLeft > boxLeft)
            {
                //move the right-most element to the left
                MoveRightMostElement(boundsLeft);
                // Bounds are recomputed after each wrap so the loop condition sees the new left
                // edge.
                boundsObject.Update();

                boundsLeft = boundsObject.bounds.center.x - boundsObject.bounds.extents.x;
            }

            while (boundsRight < boxRight)
            {
                MoveLeftMostElement(boundsRight);
                // Bounds are recomputed after each wrap so the loop condition sees the new right
                // edge.
                boundsObject.Update();

                boundsRight = boundsObject.bounds.center.x + boundsObject.bounds.extents.x;
            }
        }
    }

    public virtual void OnEnable()
    {
        // Pills exist only in play mode; before Init has run, CreatePagePills returns at once and
        // Init creates them later.
        if (Application.isPlaying == true)
        {
            CreatePagePills();
            UpdatePagePills();
        }
    }

    public virtual void OnDisable()
    {
        if (Application.isPlaying == true)
        {
            // Returns the pills to the pool so a re-enable rebuilds them from the current page
            // count.
            DestroyPagePills();
        }
    }

    /// <summary>
    /// Jumps straight to a page with no animation. It clamps the index and sums the widths (extent
    /// x times 2) of the pages before it. The parent is then placed that far left of
    /// initialListPosition. Example: extents x of 2, 2 and 3 with page 2 give 8, so x =
    /// initialListPosition.x - 8.
    /// </summary>
    public void SetPage(int idx)
    {
        idx = Mathf.Clamp(idx, 0, boundsObject.boundsObjects.Count - 1);
        // Requesting the page already shown does nothing at all, including no pill update.
        if (idx != pageIndex)
        {
            pageIndex = idx;
            // Cancels motion and any pending snap so the spring does not pull the list away from
            // the new position.
            scrollVel = 0.0f;
            pageSnapOffset = 0.0f;

            //where does the page get snapped to?

            float newPosition = 0;

            for (int i = 0; i < boundsObject.boundsObjectExtents.Count; i++)
            {
                if (i == pageIndex) break;

                newPosition += boundsObject.boundsObjectExtents[i].x * 2.0f;
            }

            listParent.transform.position = new Vector3(initialListPosition.x - newPosition, listParent.transform.position.y, listParent.transform.position.z);

            UpdatePagePills();
        }
    }

    /// <summary>
    /// Creates one empty pill per page except one, plus one filled pill. All start at the list
    /// position plus pillOffset; UpdatePagePills spreads them along x afterwards. A non-null
    /// filledPill means the pills already exist, so the call is skipped.
    /// </summary>
    void CreatePagePills()
    {
        if (!isInitialized || filledPill != null)
            return;

        if (scrollDirection == MUIListDirection.Horizontal && boundsObject.boundsObjects != null)
        {
			Vector3 position = transform.position;
			position.x += pillOffset.x;
			position.y += pillOffset.y;
			
            for (int i = 0; i < boundsObject.boundsObjects.Count - 1; i++)
            {
                MUIImage img = null;
                if (pillEmptyPrefab != null)
                {
                    Transform pillEmpty = Pool.Instantiate(pillEmptyPrefab, position, Quaternion.identity);

                    pillEmpty.parent = transform;

                    img = pillEmpty.GetComponent<MUIImage>();
                }
				
                // The entry is added even when null so emptyPills.Count stays Count-1, the size
                // UpdatePagePills checks for.
                emptyPills.Add(img);
            }
			
			if (pillFilledPrefab != null)
			{
                Transform pillFilled = Pool.Instantiate(pillFilledPrefab, position, Quaternion.identity);

                pillFilled.parent = transform;

                filledPill = pillFilled.GetComponent<MUIImage>();
            }
        }
    }

    /// <summary>
    /// Lays the pills out in a row centred on the list's x. The filled pill goes in the current
    /// page's slot and empties take the other slots in order. Example: 3 pages, width 0.2, spacing
    /// 0.1 give a total of 0.8, so the slots sit at x-0.3, x and x+0.3.
    /// </summary>
    void UpdatePagePills()
    {
        if (!isInitialized || filledPill == null)
            return;

        // Rebuilds the pills whenever the page count changed since they were made, for example
        // after elements were added.
        if (emptyPills.Count != Mathf.Max(0, boundsObject.boundsObjects.Count - 1))
        {
            DestroyPagePills();
            CreatePagePills();
        }

        int boundsObjectCount = boundsObject.boundsObjects.Count;

        float pillWidth = filledPill.width;
        // Guards against an empty list, where (0-1)*pillSpacing would give a negative total.
        float spacingWidth = (boundsObjectCount - 1) * pillSpacing;
        if (spacingWidth < 0.0f)
            spacingWidth = 0.0f;

        float totalPillWidth = boundsObjectCount * pillWidth + spacingWidth;
        float pillDelta = pillWidth + pillSpacing;

        //place pill on the far left
        float currentPillPos = transform.position.x - (totalPillWidth * 0.5f) + (pillWidth * 0.5f);

        int emptyPillCounter = 0;

        for (int i = 0; i < boundsObject.boundsObjects.Count; i++)
        {
            if (i == pageIndex)
            {
                Vector3 pos = filledPill.transform.position;
                pos.x = currentPillPos;
                filledPill.transform.position = pos;
            }
            else if (emptyPills[emptyPillCounter] != null)
            {
                Vector3 pos = emptyPills[emptyPillCounter].transform.position;
                pos.x = currentPillPos;
                emptyPills[emptyPillCounter].transform.position = pos;

                emptyPillCounter++;
            }

            currentPillPos += pillDelta;
        }
    }

    /// <summary>
    /// Pooled objects are handed back with the prefab they were made from; null empty entries are
    /// skipped and the list is cleared either way.
    /// </summary>
    void DestroyPagePills()
    {
        if (filledPill != null)
        {
            Pool.Destroy(filledPill.gameObject, pillFilledPrefab);
            filledPill = null;
        }

        for (int i = 0; i < emptyPills.Count; i++)
        {
            if (emptyPills[i] != null)
            {
                Pool.Destroy(emptyPills[i].gameObject, pillEmptyPrefab);
            }
        }

        emptyPills.Clear();
    }

    /// <summary>
    /// Calls Init after the base element's Start.
    /// </summary>
    public override void Start()
    {
        base.Start();

        Init();
    }

    /// <summary>
    /// One-time setup, guarded by isInitialized. It finds or adds the box collider, sizes it from
    /// width and height, and marks the element Draggable. In play mode it also builds the list
    /// parent, resolves the pill prefabs and creates the pills.
    /// </summary>
    void Init()
    {
        if (isInitialized == true)
        {
            return;
        }

        ResetDefaultValues();

        isInitialized = true;

        if (boxCollider == null)
        {
            boxCollider = (BoxCollider)GetComponent(typeof(BoxCollider));
            if (boxCollider == null)
            {
                gameObject.AddComponent(typeof(BoxCollider));
                boxCollider = (BoxCollider)GetComponent(typeof(BoxCollider));
            }
        }
        // The collider is hidden from the inspector; its size is always set from width and height,
        // with zero depth.
        boxCollider.hideFlags = HideFlags.HideInInspector;
        UpdateColliderSize();

        inputFlags = MUIInputFlags.Draggable;

        if (Application.isPlaying == true)
        {
            // Outside play mode the parent is only created on demand by the boundsObject getter.
            CreateListParent();
        }

        if (string.IsNullOrEmpty(pillEmptyPrefabName) == false)
        {
            pillEmptyPrefab = AssetManager.instance.GetAsset<Transform>(pillEmptyPrefabName);
        }

        if (string.IsNullOrEmpty(pillFilledPrefabName) == false)
        {
            pillFilledPrefab = AssetManager.instance.GetAsset<Transform>(pillFilledPrefabName);
        }

        if (Application.isPlaying == true)
        {
            // Runs after the prefab lookups, because CreatePagePills skips any prefab that is
            // still null.
            CreatePagePills();
            UpdatePagePills();
        }
    }

    /// <summary>
    /// Creates the parent only when no MUIMultiBounds exists yet, and positions it before the
    /// bounds component is added.
    /// </summary>
    void CreateListParent()
    {
        if (_boundsObject == null)
        {
            //creates a parent that holds all of the boundsObjects together in a bounding box
            listParent = new GameObject();
            listParent.transform.parent = transform;
            listParent.name = "ListParent";
            ResetListParent();

            _boundsObject = (MUIMultiBounds)listParent.AddComponent(typeof(MUIMultiBounds));
        }
    }

    /// <summary>
    /// Places the parent at the collider's top-centre for vertical lists or its left-centre for
    /// horizontal lists. Its z is the list's z plus 0.25. It also records that spot as
    /// initialListPosition, the page-0 rest point.
    /// </summary>
    void ResetListParent()
    {
        //uses uniform scaling, so I need to set list parent's scale to 1,1,1. Everything else is absolute scale
        listParent.transform.localScale = Vector3.one;
        if (scrollDirection == MUIListDirection.Vertical)
        {
            //vertical list
            listParent.transform.position = collider.bounds.center + new Vector3(0.0f, collider.bounds.extents.y, 0.0f);
        }
        else
        {
            //horizontal list
            listParent.transform.position = collider.bounds.center - new Vector3(collider.bounds.extents.x, 0.0f, 0.0f);
        }

        // flatten
        listParent.transform.position = new Vector3(listParent.transform.position.x, 
                                                        listParent.transform.position.y,
                                                        transform.position.z + 0.25f);
        listParent.transform.localRotation = Quaternion.identity;

        initialListPosition = listParent.transform.position;
    }

    /// <summary>
    /// Empties the list and returns the parent to its start position and the motion state to
    /// defaults; existing pills are left for UpdatePagePills to rebuild on its next call.
    /// </summary>
    public void Clear()
    {
        if (listParent == null)
        {
            CreateListParent();
        }
        else
        {
            ResetListParent();
        }
        _boundsObject.clear();

        ResetDefaultValues();
    }

    public void UpdateColliderSize()
    {
        if (boxCollider != null)
        {
            // Depth is zero; only width and height define the hit area.
            boxCollider.size = new Vector3(width, height, 0.0f);
        }
    }

    public void Update()
    {
        // Scrolling runs only in play mode, since the component also executes in the editor.
        if (Application.isPlaying == false)
        {
            return;
        }

        if (scrollDirection == MUIListDirection.Vertical)
        {
            UpdateVerticalScrolling();
        }
        else
        {
            UpdateHorizontalScrolling();
        }
    }

    /// <summary>
    /// Runs only when the content is wider than the list collider. While dragging it follows the
    /// pointer with rubber-banding past the edges and measures velocity. Under autoscroll it moves
    /// at scrollVel and wraps elements. Otherwise it applies momentum decay and the page spring.
    /// </summary>
    void UpdateHorizontalScrolling()
    {
        float elementRight = boundsObject.bounds.center.x + boundsObject.bounds.extents.x;
        float elementLeft = boundsObject.bounds.center.x - boundsObject.bounds.extents.x;
        float listRight = collider.bounds.center.x + collider.bounds.extents.x;
        float listLeft = collider.bounds.center.x - collider.bounds.extents.x;

        float elementWidth = elementRight - elementLeft;
        float listWidth = listRight - listLeft;
        if (elementWidth > listWidth)
        {
            // Momentum and spring moves below are added to the position as it was at the start of
            // this frame.
            float initialElementX = listParent.transform.position.x;

            if (dragging == true)
            {
                //the cursor might have changed since the last MUIEvent (we need to update the position every frame while dragging)
                Vector3 currentMouseLocation = MUISystem.instance.camera.ScreenToWorldPoint(InputEx.mousePosition); 
                float totalDragMovement = currentMouseLocation.x - initialMouseLoc.x;

                // Absolute placement: the parent sits at its press position plus the total pointer
                // movement.
                listParent.transform.position = initialElementPosition + Vector3.right * totalDragMovement;
                boundsObject.Update();

                elementRight = boundsObject.bounds.center.x + boundsObject.bounds.extents.x;
                elementLeft = boundsObject.bounds.center.x - boundsObject.bounds.extents.x;

                //bounds back-snapping
                if (elementRight < listRight)
                {
                    float difference = listRight - elementRight;
                    // Rubber band: Lerp(d, sqrt(d), d) stays near d for small overshoots and
                    // becomes sqrt(d) once d reaches 1. Example: d = 4 leaves the right edge 2
                    // units inside the list edge instead of 4.
                    float distFactor = listRight - Mathf.Lerp(difference, Mathf.Sqrt(difference), difference);
                    listParent.transform.position = new Vector3(listParent.transform.position.x + (distFactor - elementRight), listParent.transform.position.y, listParent.transform.position.z);
                }
                else if (elementLeft > listLeft)
                {
                    float difference = elementLeft - listLeft;
                    float distFactor = listLeft + Mathf.Lerp(difference, Mathf.Sqrt(difference), difference);
                    listParent.transform.position = new Vector3(listParent.transform.position.x + (distFactor - elementLeft), listParent.transform.position.y, listParent.transform.position.z);
                }

                if (scrollDirection == MUIListDirection.Horizontal)
                {
                    // Adds how far the parent has moved since the press to the offset left over
                    // from any snap in progress.
                    pageDragOffset = initialPageDragOffset + listParent.transform.position.x - initialElementPosition.x;
                }

                float scaledDelta = Time.deltaTime;
                
                scaledDelta *= MOBILE_SENSITIVITY_REDUCTION_FACTOR;

                // Example: the pointer moved 0.1 in a 0.02 s frame, giving 0.1/0.08 = 1.25, plus
                // 0.8 of the previous velocity.
                scrollVel = ((currentMouseLocation.x - lastMouseLoc.x) / scaledDelta) + scrollVel * (SmoothingFrames - 1) / SmoothingFrames;
                lastMouseLoc = currentMouseLocation;
            }
            else if (autoscroll)
            {
                // The frame time is capped at 0.025 s so a long frame cannot jump the list more
                // than one step.
                listParent.transform.position -= (Vector3.right * scrollVel * Mathf.Clamp(Time.deltaTime, 0.0f, 0.025f));
                boundsObject.Update();

                elementRight = boundsObject.bounds.center.x + boundsObject.bounds.extents.x;
                elementLeft = boundsObject.bounds.center.x - boundsObject.bounds.extents.x;

                // When moving left, once the right edge is within a quarter button width of the
                // list's right edge, the leftmost element is moved to the right end, giving an
                // endless carousel.
                if (elementRight - listRight <= (buttonWidth / 4.0f) && scrollVel > 0.0f)
                {
                    MoveLeftMostElement(elementRight);
                }
                else if (elementLeft - listLeft >= -(buttonWidth / 4.0f) && scrollVel < 0.0f)
                {
                    MoveRightMostElement(elementLeft);
                }
            }
            else
            {
                //dragging is false and autoscroll is false
                if (Mathf.Abs(scrollVel) > 0.0f)
                {
                    if (scrollVel > 0.0f)
                    {

                        // Example: v = 20 and dt = 0.02 give 20*1*0.02 + (1/20)*0.02*10 = 0.41, so
                        // v becomes 19.59; the clamp keeps the 1/v term from flipping the sign
                        // near zero.
                        scrollVel -= scrollVel * linearDrag * Time.deltaTime + (1.0f / scrollVel) * Time.deltaTime * invLinearDrag;

                        scrollVel = Mathf.Max(0.0f, scrollVel);
                    }
                    else
                    {
                        scrollVel -= scrollVel * linearDrag * Time.deltaTime + (1.0f / scrollVel) * Time.deltaTime * invLinearDrag;

                        scrollVel = Mathf.Min(0.0f, scrollVel);
                    }
                }

                bool listAtRest = false;

                if(scrollDirection == MUIListDirection.Horizontal)
                {
                    // Semi-implicit spring step: velocity changes by stiffness times remaining
                    // offset minus damping, then the remaining offset shrinks by the distance
                    // moved this frame.
                    scrollVel += springForce * pageSnapOffset * Time.deltaTime - (scrollVel * springDampening * Time.deltaTime);
                    pageSnapOffset -= scrollVel * Time.deltaTime;

                    if (Mathf.Abs(pageSnapOffset) < snappingThresh)
                    {
                        pageSnapOffset = 0.0f;
                        // Snap: the list stays where it is this frame and scrollVel is cleared, so
                        // it stays still until the next drag.
                        listParent.transform.position = new Vector3(initialElementX + pageSnapOffset, listParent.transform.position.y, listParent.transform.position.z);
                        listAtRest = true;

                        scrollVel = 0.0f;
                    }
                }
                else if(elementRight < listRight)
                {
                    //bounceback-snapping
                    scrollVel += springForce * (listRight - elementRight) * Time.deltaTime - (scrollVel * springDampening * Time.deltaTime);
                    
                    //snap if close enough 
                    if (scrollVel > 0.0f && listRight - elementRight < snappingThresh)
                    {
                        listParent.transform.position = new Vector3(initialElementX + listRight - elementRight, listParent.transform.position.y, listParent.transform.position.z);
                        listAtRest = true;
                        scrollVel = 0.0f;
                    }
                }
                else if (elementLeft > listLeft)
                {
                    //bounceback-snapping
                    scrollVel += springForce * (listLeft - elementLeft) * Time.deltaTime - (scrollVel * springDampening * Time.deltaTime);

                    //snap if close enough 
                    if (scrollVel < 0.0f && elementLeft - listLeft < snappingThresh)
                    {
                        listParent.transform.position = new Vector3(initialElementX + listLeft - elementLeft, listParent.transform.position.y, listParent.transform.position.z);
                        listAtRest = true;
                        scrollVel = 0.0f;
                    }
                }

                if (!listAtRest)
                {
                    // Momentum and spring both end here, moving the parent by velocity times frame
                    // time from its position at the start of the frame.
                    listParent.transform.position = new Vector3(initialElementX + scrollVel * Time.deltaTime, listParent.transform.position.y, listParent.transform.position.z);
                }
            }
        }
    }

    /// <summary>
    /// Nudges a vertical list by up to 5 units per second of frame time. With up it moves the
    /// content down until its top edge meets the list top; otherwise it moves the content up until
    /// its bottom edge meets the list bottom. Example: dt 0.02 gives a 0.1 step, or 0.04 if only
    /// 0.04 of overhang remains.
    /// </summary>
    public void ScrollList(bool up)
    {
        float elementTop = boundsObject.bounds.center.y + boundsObject.bounds.extents.y;
        float elementBottom = boundsObject.bounds.center.y - boundsObject.bounds.extents.y;
        float listTop = collider.bounds.center.y + collider.bounds.extents.y;
        float listBottom = collider.bounds.center.y - collider.bounds.extents.y;

        float distance = Time.deltaTime * 5.0f;

        if (Mathf.Abs(elementTop - elementBottom) > (listTop - listBottom))
        {
            if ((listTop < elementTop) && up)
            {
                distance = Mathf.Min(distance, (elementTop - listTop));
                listParent.transform.position = new Vector3(listParent.transform.position.x, listParent.transform.position.y - distance, listParent.transform.position.z);
                boundsObject.Update();
            }
            else if ((listBottom > elementBottom) && !up)
            {
                distance = Mathf.Min(distance, (listBottom - elementBottom));
                listParent.transform.position = new Vector3(listParent.transform.position.x, listParent.transform.position.y + distance, listParent.transform.position.z);
                boundsObject.Update();
            }
        }
    }

    /// <summary>
    /// The vertical counterpart of the horizontal update, without paging or autoscroll, and only
    /// when the content is taller than the list. Releasing past an edge lets a spring pull the
    /// content back. The spring snaps once it is within snappingThresh and moving toward the edge.
    /// </summary>
    void UpdateVerticalScrolling()
    {
        float elementTop = boundsObject.bounds.center.y + boundsObject.bounds.extents.y;
        float elementBottom = boundsObject.bounds.center.y - boundsObject.bounds.extents.y;
        float listTop = collider.bounds.center.y + collider.bounds.extents.y;
        float listBottom = collider.bounds.center.y - collider.bounds.extents.y;

        if (Mathf.Abs(elementTop - elementBottom) > (listTop - listBottom))
        {
            float initialElementY = listParent.transform.position.y;

            if (dragging == true)
            {
                //the cursor might have changed since the last MUIEvent (we need to update the position every frame while dragging)
                Vector3 currentMouseLocation = MUISystem.instance.camera.ScreenToWorldPoint(InputEx.mousePosition);
                // Absolute placement from the press position, as in the horizontal drag.
                float totalDragMovement = currentMouseLocation.y - initialMouseLoc.y;


                listParent.transform.position = initialElementPosition + Vector3.up * totalDragMovement;
                boundsObject.Update();

                elementTop = boundsObject.bounds.center.y + boundsObject.bounds.extents.y;
                elementBottom = boundsObject.bounds.center.y - boundsObject.bounds.extents.y;

                //bounds back-snapping
                if (elementTop < listTop)
                {
                    float difference = listTop - elementTop;
                    // Same rubber band as horizontally: an overshoot of d appears as about sqrt(d)
                    // once d is 1 or more.
                    float distFactor = listTop - Mathf.Lerp(difference, Mathf.Sqrt(difference), difference);
                    listParent.transform.position = new Vector3(listParent.transform.position.x, listParent.transform.position.y + (distFactor - elementTop), listParent.transform.position.z);
                }
                else if (elementBottom > listBottom)
                {
                    float difference = elementBottom - listBottom;
                    float distFactor = listBottom + Mathf.Lerp(difference, Mathf.Sqrt(difference), difference);
                    listParent.transform.position = new Vector3(listParent.transform.position.x, listParent.transform.position.y + (distFactor - elementBottom), listParent.transform.position.z);
                }

                float scaledDelta = Time.deltaTime;

                scaledDelta *= MOBILE_SENSITIVITY_REDUCTION_FACTOR;

                // Velocity is the smoothed pointer speed along y, a quarter of the raw speed
                // because of MOBILE_SENSITIVITY_REDUCTION_FACTOR.
                scrollVel = ((currentMouseLocation.y - lastMouseLoc.y) / scaledDelta) + scrollVel * (SmoothingFrames - 1) / SmoothingFrames;
                lastMouseLoc = currentMouseLocation;
            }
            else
            {
                //dragging is false (we don't use the drag event because we need the mousedown events on the child elements)
                if (Mathf.Abs(scrollVel) > 0.0f)
                {
                    if (scrollVel > 0.0f)
                    {
                        
                        // Same decay as the horizontal momentum; the clamp stops the sign from
                        // flipping as velocity nears zero.
                        scrollVel -= scrollVel * linearDrag  * Time.deltaTime + (1.0f / scrollVel) * Time.deltaTime * invLinearDrag;

                        scrollVel = Mathf.Max(0.0f, scrollVel);
                    }
                    else
                    {
                        scrollVel -= scrollVel * linearDrag * Time.deltaTime + (1.0f / scrollVel) * Time.deltaTime * invLinearDrag;

                        scrollVel = Mathf.Min(0.0f, scrollVel);
                    }
                }

                bool listAtRest = false;

                if (elementTop < listTop)
                {
                    //bounceback-snapping
                    scrollVel += springForce * (listTop - elementTop) * Time.deltaTime - scrollVel * springDampening * Time.deltaTime;

                    //snap if close enough 
                    if (scrollVel > 0.0f && listTop - elementTop < snappingThresh)
                    {
                        listParent.transform.position = new Vector3(listParent.transform.position.x, initialElementY + listTop - elementTop, listParent.transform.position.z);
                        listAtRest = true;
                        scrollVel = 0.0f;
                    }
                }
                else if (elementBottom > listBottom)
                {
                    //bounceback-snapping
                    scrollVel += springForce * (listBottom - elementBottom) * Time.deltaTime - scrollVel * springDampening * Time.deltaTime;

                    //snap if close enough 
                    if (scrollVel < 0.0f && elementBottom - listBottom < snappingThresh)
                    {
                        listParent.transform.position = new Vector3(listParent.transform.position.x, initialElementY + listBottom - elementBottom, listParent.transform.position.z);
                        listAtRest = true;
                        scrollVel = 0.0f;
                    }
                }

                if (!listAtRest)
                {
                    // Applies momentum and spring motion relative to this frame's starting y.
                    listParent.transform.position = new Vector3(listParent.transform.position.x, initialElementY + scrollVel * Time.deltaTime, listParent.transform.position.z);
                }
            }
        }
    }

    void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Starts autoscroll at the given speed; a positive speed moves a horizontal list left. It has
    /// effect only while not dragging and the content is wider than the list.
    /// </summary>
    public void ForceDrag(float speed)
    {
        autoscroll = true;

        scrollVel = speed;
    }

    public void StopForceDrag()
    {
        // scrollVel is kept, so after stopping the list decelerates from that speed in the
        // momentum phase.
        autoscroll = false;
    }

    /// <summary>
    /// Finds the child of the list parent with the smallest x (by transform position). It moves
    /// that child so its collider's left edge sits at rightMostPosition. The cached bounds centre
    /// then shifts right by buttonWidth instead of being recomputed.
    /// </summary>
    void MoveLeftMostElement(float rightMostPosition)
    {
        Transform leftMostTransform = null;
        float leftMostPosition = float.PositiveInfinity;

        foreach (Transform transform in listParent.transform)
        {
            if (transform.position.x < leftMostPosition)
            {
                leftMostTransform = transform;
                leftMostPosition = transform.position.x;
            }
        }
        
        Vector3 position = leftMostTransform.position;
        position.x = rightMostPosition + leftMostTransform.collider.bounds.extents.x;
        leftMostTransform.position = position;

        Vector3 boundsCenter = boundsObject.bounds.center;
        boundsCenter.x += buttonWidth;
        boundsObject.bounds.center = boundsCenter;
    }

    /// <summary>
    /// Mirror of MoveLeftMostElement: the child with the largest x is moved so its collider's right
    /// edge sits at leftMostPosition, and the cached bounds centre shifts left by buttonWidth.
    /// </summary>
    void MoveRightMostElement(float leftMostPosition)
    {
        Transform rightMostTransform = null;
        float rightMostPosition = float.NegativeInfinity;
        foreach (Transform transform in listParent.transform)
        {
            if (transform.position.x > rightMostPosition)
            {
                rightMostTransform = transform;
                rightMostPosition = transform.position.x;
            }
        }


        Vector3 position = rightMostTransform.position;
        position.x = leftMostPosition - rightMostTransform.collider.bounds.extents.x;
        rightMostTransform.position = position;

        Vector3 boundsCenter = boundsObject.bounds.center;
        boundsCenter.x -= buttonWidth;
        boundsObject.bounds.center = boundsCenter;
    }
}
