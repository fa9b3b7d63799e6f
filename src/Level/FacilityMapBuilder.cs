/*
 * Generates a three-level facility from primitive cubes, cylinders and text signs, all children of
 * this object, using fixed coordinates laid out in code. BuildMap drives the whole process. It
 * clears existing children, parks this transform at the world origin and creates fresh materials
 * from the colour fields. It then calls one builder per level plus the stair connectors, each
 * under its own named root, and finally moves the hierarchy to buildOrigin. The builders only
 * compose shared helpers that read the material fields and place parts by world position, so
 * materials must be initialized and the origin parked before any helper runs.
 */
using UnityEngine;

namespace Project.Level
{
    /// <summary>
    /// With this attribute Start also runs in the editor, so adding the component to an edit-mode
    /// scene can build the map at once. That is also why the rebuild uses DestroyImmediate: Destroy
    /// is not allowed outside play mode.
    /// </summary>
    [ExecuteAlways]
    public class FacilityMapBuilder : MonoBehaviour
    {
        // Internal material cache
        private Material floorMat;
        private Material wallMat;
        private Material metalMat;
        private Material doorMat;
        private Material lockedDoorMat;
        private Material genMat;

        /// <summary>
        /// buildOrigin takes effect only at the end of BuildMap, after everything is laid out
        /// around the world origin. Changing it in the Inspector moves nothing until the next
        /// rebuild.
        /// </summary>
        [Header("Build Settings")]
        [Tooltip("Offset position where the new architectural map will be built in the scene.")]
        [SerializeField] private Vector3 buildOrigin = new Vector3(100f, 0f, 0f);
        /// <summary>
        /// Any existing child, of whatever kind, is enough to skip the automatic build, so a map
        /// already present under this object is not rebuilt each time Start runs.
        /// </summary>
        [Tooltip("Automatically build on Start if no children exist.")]
        [SerializeField] private bool autoBuildOnStart = true;

        /// <summary>
        /// Each colour is read only in InitializeMaterials, so edits appear after the next
        /// BuildMap. ceilingColor and cellColor feed ceilingColorMat and cellColorMat, which are
        /// declared at the end of the class.
        /// </summary>
        [Header("Material Colors (Retro-Horror Industrial)")]
        [SerializeField] private Color floorColor = new Color(0.18f, 0.20f, 0.19f);
        [SerializeField] private Color wallColor = new Color(0.24f, 0.26f, 0.25f);
        [SerializeField] private Color ceilingColor = new Color(0.12f, 0.14f, 0.13f);
        [SerializeField] private Color metalBarColor = new Color(0.40f, 0.42f, 0.40f);
        [SerializeField] private Color cellColor = new Color(0.15f, 0.16f, 0.16f);
        [SerializeField] private Color doorColor = new Color(0.35f, 0.18f, 0.15f);
        [SerializeField] private Color lockedDoorColor = new Color(0.55f, 0.15f, 0.15f);
        [SerializeField] private Color generatorColor = new Color(0.25f, 0.35f, 0.28f);

        void Start()
        {
            if (autoBuildOnStart && transform.childCount == 0)
            {
                BuildMap();
            }
        }

        /// <summary>
        /// Reachable from the component's context menu as well as from Start. Every call rebuilds
        /// from scratch: all existing children are destroyed, including any added by hand, and
        /// every material is replaced.
        /// </summary>
        [ContextMenu("Rebuild Facility Map")]
        public void BuildMap()
        {
            // Clear old objects
            while (transform.childCount > 0)
            {
                // The index is always 0 because DestroyImmediate removes the child at once, so
                // childCount drops by one each pass and the loop ends when none remain. A deferred
                // Destroy would leave childCount unchanged within this loop.
                DestroyImmediate(transform.GetChild(0).gameObject);
            }

            // Children are placed by world coordinates around the world origin, so this transform
            // stays there while building and is moved to the origin afterwards, taking them along.
            transform.position = Vector3.zero;
            // This must run before any builder, because the helpers read the material fields. If a
            // field were still null, CreateBox would leave the primitive's default material in
            // place.
            InitializeMaterials();

            // ===================================================================
            // FLOOR 1 - GROUND FLOOR
            // Control Room, Inspection Room, Laboratory Entry Airlock
            // ===================================================================
            GameObject floor1Root = new GameObject("01_Floor_1_Ground_Level");
            // worldPositionStays false keeps the new root at local zero, so it coincides with this
            // transform at the origin. The same holds for the other three roots.
            floor1Root.transform.SetParent(transform, false);
            BuildFloor1(floor1Root.transform);

            // ===================================================================
            // FLOOR 2 - SECOND FLOOR / CONTAINMENT CELLS
            // High-security Skinwalker monster cells
            // ===================================================================
            GameObject floor2Root = new GameObject("02_Floor_2_Skinwalker_Containment");
            floor2Root.transform.SetParent(transform, false);
            BuildFloor2(floor2Root.transform);

            // ===================================================================
            // FLOOR -1 - BASEMENT
            // Food storage, Utility Tunnels, Generator Room
            // ===================================================================
            GameObject floorMinus1Root = new GameObject("03_Floor_Minus1_Basement_Utility");
            floorMinus1Root.transform.SetParent(transform, false);
            BuildFloorMinus1(floorMinus1Root.transform);

            // ===================================================================
            // STAIRS & VERTICAL CONNECTIVITY
            // ===================================================================
            GameObject connectorsRoot = new GameObject("04_Stairs_And_Vertical_Connectors");
            connectorsRoot.transform.SetParent(transform, false);
            // Connectors are built last, but their coordinates are tied to the level layouts. The
            // straight flight ends at x = 16, y = 4.5, where the floor 2 bridge begins. The spiral
            // is centred at (3, 0, -16), just south of the floor 1 basement corridor.
            BuildConnectors(connectorsRoot.transform);

            // Moving the parent carries every child with it. With the default origin (100, 0, 0),
            // the floor 1 hub corridor built at (3, 0, 0) ends up at (103, 0, 0).
            transform.position = buildOrigin;

            // Logs the object name and the origin used; the colour tag is console rich text.
            Debug.Log($"<color=#55ff55>[FACILITY MAP BUILDER]</color> Çizimdeki mimari plana uygun harita '{name}' altında Vector3({buildOrigin.x}, {buildOrigin.y}, {buildOrigin.z}) konumunda eksiksiz oluşturuldu!");
        }

        /// <summary>
        /// Releases the previous build's materials, then creates eight new ones from the colour
        /// fields, all on one shader.
        /// </summary>
        private void InitializeMaterials()
        {
            // The previous build's materials are released before a rebuild makes new ones.
            foreach (Material old in new[] { floorMat, wallMat, metalMat, doorMat, lockedDoorMat, genMat, ceilingColorMat, cellColorMat })
            {
                // The null check covers the first build, when no materials exist yet.
                if (old != null) DestroyImmediate(old);
            }

            // Shader.Find returns null when the shader is not in the project, for example without
            // the Universal Render Pipeline. In that case the built-in Standard shader is used
            // instead.
            Shader urpLitShader = Shader.Find("Universal Render Pipeline/Lit");
            if (urpLitShader == null)
            {
                urpLitShader = Shader.Find("Standard");
            }

            floorMat = CreateColoredMaterial(urpLitShader, floorColor);
            wallMat = CreateColoredMaterial(urpLitShader, wallColor);
            metalMat = CreateColoredMaterial(urpLitShader, metalBarColor);
            doorMat = CreateColoredMaterial(urpLitShader, doorColor);
            lockedDoorMat = CreateColoredMaterial(urpLitShader, lockedDoorColor);
            genMat = CreateColoredMaterial(urpLitShader, generatorColor);
            ceilingColorMat = CreateColoredMaterial(urpLitShader, ceilingColor);
            cellColorMat = CreateColoredMaterial(urpLitShader, cellColor);
        }

        private Material CreateColoredMaterial(Shader s, Color c)
        {
            // Every rebuild creates fresh Material instances; nothing here reuses the ones from
            // the previous build, which InitializeMaterials has released.
            Material m = new Material(s) { color = c };
            // _Smoothness is the URP Lit smoothness property, on a 0 to 1 scale; 0.15 keeps
            // surfaces mostly matte.
            m.SetFloat("_Smoothness", 0.15f);
            return m;
        }

        // -------------------------------------------------------------------------
        // FLOOR 1 LAYOUT
        // -------------------------------------------------------------------------
        private void BuildFloor1(Transform parent)
        {
            float yBase = 0f;
            // Walls on this floor are 3.5 high, so each doorway opening here is 3.5 - 0.8 = 2.7
            // high under its lintel.
            float ceilingH = 3.5f;

            // 1. CONTROL ROOM 1 (KONTROL VE GÖZLEM ODASI)
            CreateRoomVolume(parent, "Room_ControlAndSurveillance", new Vector3(-17f, yBase, -8f), new Vector3(10f, 0.2f, 8f), ceilingH, true, true, false, false);
            // The control room just built has its north edge at z = -8 + 4 = -4, which is the
            // inspection room's south edge (0 - 4). Both flags are open on that side, so two
            // identical doorway walls stand there and their gaps line up.
            CreateRoomSign(parent, "KONTROL VE GÖZETİM ODASI", new Vector3(-17f, yBase + 2.5f, -8f));

            // 2. INSPECTION ROOM (DENETİM ODASI)
            CreateRoomVolume(parent, "Room_Inspection", new Vector3(-17f, yBase, 0f), new Vector3(10f, 0.2f, 8f), ceilingH, false, true, true, false);
            // Chamfer wall detail
            CreateBox(parent, "Chamfer_Wall_NW", new Vector3(-20.5f, yBase + ceilingH * 0.5f, 2.5f), new Vector3(3.2f, ceilingH, 0.35f), Quaternion.Euler(0f, 45f, 0f), wallMat);
            CreateRoomSign(parent, "DENETİM ODASI", new Vector3(-17f, yBase + 2.5f, 0f));

            // 3. LABORATORY ENTRY AIRLOCK (AIRLOCK GİRİS (LAB))
            CreateRoomVolume(parent, "Room_Scientist_Lab_Airlock", new Vector3(-7f, yBase, 0f), new Vector3(10f, 0.2f, 8f), ceilingH, false, true, false, true);
            // The airlock spans x = -12 to -2. Its open west side meets the inspection room's open
            // east side at x = -12. This door sits in its open east side at x = -2, where the hub
            // corridor (x = -2 to 8) begins.
            CreateDoorway(parent, "Door_Airlock_East", new Vector3(-2f, yBase, 0f), Vector3.right, doorMat, "[1] AIRLOCK DOOR");
            CreateRoomSign(parent, "LABORATUVAR GİRİŞ-ÇIKIŞ", new Vector3(-7f, yBase + 2.5f, 0f));

            // Central Hub Corridor connecting everything together in the middle
            CreateCorridor(parent, "Corridor_Hub_F1", new Vector3(3f, yBase, 0f), new Vector3(10f, 0.2f, 3.2f), ceilingH, false, false);

            // 4. NORTH: LOCKED ROOM 3 (ARCHIVE)
            CreateRoomVolume(parent, "Room_Locked_3", new Vector3(3f, yBase, -5f), new Vector3(6f, 0.2f, 6f), ceilingH, false, true, false, false);
            // Room 3 spans x = 0 to 6 and z = -8 to -2; the locked door fills its open east side
            // at x = 6.
            CreateDoorway(parent, "Locked_Door_3", new Vector3(6f, yBase, -5f), Vector3.right, lockedDoorMat, "[LOCK 3] ARCHIVE");
            CreateRoomSign(parent, "KİLİTLİ ODA 3", new Vector3(3f, yBase + 2.2f, -5f));

            // 5. SOUTH: corridor towards the basement stairs
            CreateCorridor(parent, "Corridor_To_Basement", new Vector3(3f, yBase, -10.5f), new Vector3(3.2f, 0.2f, 5f), ceilingH, false, false);
        }

        // -------------------------------------------------------------------------
        // FLOOR 2 LAYOUT (Containment Cells)
        // -------------------------------------------------------------------------
        private void BuildFloor2(Transform parent)
        {
            float yBase = 4.5f; // Second Floor base height (~4.5m above ground)
            // The cells, the hub ceiling and the bar frontage all use this height, so each
            // frontage lintel's lower edge is 3.6 - 0.8 = 2.8 above the floor.
            float cellHeight = 3.6f;

            // 1. CONNECTING CORRIDOR FROM FLOOR 1 STAIRS
            CreateCorridor(parent, "Bridge_Floor2_Approach", new Vector3(21f, yBase, 0f), new Vector3(10f, 0.2f, 3.4f), cellHeight, true, true);
            // The bridge spans x = 16 to 26, from the top of the straight staircase to the west
            // end of the containment hub.
            CreateRoomSign(parent, "İKİNCİ KAT // GÜVENLİK KÖPRÜSÜ", new Vector3(21f, yBase + 2.5f, 0f));

            // 2. WIDE CENTRAL CONTAINMENT WING
            // The hallway runs along X axis from X=26 to X=50
            CreateBox(parent, "Floor_Containment_Hub", new Vector3(38f, yBase, 0f), new Vector3(24f, 0.2f, 5f), Quaternion.identity, floorMat);
            // The hub spans x = 26 to 50 and z = -2.5 to 2.5. Its long sides get no walls because
            // the cell frontages stand on z = ±2.5.
            CreateBox(parent, "Ceiling_Containment_Hub", new Vector3(38f, yBase + cellHeight, 0f), new Vector3(24f, 0.2f, 5f), Quaternion.identity, ceilingColorMat);
            // Only the east end is closed; the west end at x = 26 opens onto the bridge.
            CreateBox(parent, "Wall_East_End", new Vector3(50f, yBase + cellHeight * 0.5f, 0f), new Vector3(0.35f, cellHeight, 5f), Quaternion.identity, wallMat);

            // KİLİTLİ ODA 1 gate
            CreateDoorway(parent, "Containment_Master_Gate_Lock1", new Vector3(36f, yBase, 0f), Vector3.right, lockedDoorMat, "[LOCK 1] SECTOR 4 GATE");

            // 3. NORTH SIDE CONTAINMENT CUBICLES (Three distinct rectangular blocks)
            float[] cellCenters = new float[] { 30f, 38f, 46f };
            // Cells are 7.2 wide on centres 8 apart. The centres 30, 38 and 46 give spans
            // 26.4–33.6, 34.4–41.6 and 42.4–49.6: 0.8 between neighbours, all inside the hub's x =
            // 26 to 50. Each cell has its own east and west walls.
            for (int i = 0; i < 3; i++)
            {
                float cx = cellCenters[i];
                string cellNamePrefix = $"Containment_Cell_North_{i + 1}";

                // Floor/Ceiling/Rear Walls of cell
                CreateBox(parent, $"{cellNamePrefix}_Floor", new Vector3(cx, yBase, 5.5f), new Vector3(7.2f, 0.2f, 6f), Quaternion.identity, cellColorMat);
                CreateBox(parent, $"{cellNamePrefix}_Ceiling", new Vector3(cx, yBase + cellHeight, 5.5f), new Vector3(7.2f, 0.2f, 6f), Quaternion.identity, ceilingColorMat);
                CreateBox(parent, $"{cellNamePrefix}_Wall_N", new Vector3(cx, yBase + cellHeight * 0.5f, 8.5f), new Vector3(7.2f, cellHeight, 0.35f), Quaternion.identity, wallMat);
                // Side walls sit at cx ± 3.6, half of the 7.2 cell width.
                CreateBox(parent, $"{cellNamePrefix}_Wall_E", new Vector3(cx + 3.6f, yBase + cellHeight * 0.5f, 5.5f), new Vector3(0.35f, cellHeight, 6f), Quaternion.identity, wallMat);
                CreateBox(parent, $"{cellNamePrefix}_Wall_W", new Vector3(cx - 3.6f, yBase + cellHeight * 0.5f, 5.5f), new Vector3(0.35f, cellHeight, 6f), Quaternion.identity, wallMat);

                // FRONT OPENING with metal bars
                BuildCellFrontage(parent, cx, yBase, cellHeight, true, i + 1);
            }

            // 4. SOUTH SIDE CONTAINMENT CUBICLES
            for (int i = 0; i < 3; i++)
            {
                float cx = cellCenters[i];
                string cellNamePrefix = $"Containment_Cell_South_{i + 1}";

                CreateBox(parent, $"{cellNamePrefix}_Floor", new Vector3(cx, yBase, -5.5f), new Vector3(7.2f, 0.2f, 6f), Quaternion.identity, cellColorMat);
                CreateBox(parent, $"{cellNamePrefix}_Ceiling", new Vector3(cx, yBase + cellHeight, -5.5f), new Vector3(7.2f, 0.2f, 6f), Quaternion.identity, ceilingColorMat);
                CreateBox(parent, $"{cellNamePrefix}_Wall_S", new Vector3(cx, yBase + cellHeight * 0.5f, -8.5f), new Vector3(7.2f, cellHeight, 0.35f), Quaternion.identity, wallMat);
                CreateBox(parent, $"{cellNamePrefix}_Wall_E", new Vector3(cx + 3.6f, yBase + cellHeight * 0.5f, -5.5f), new Vector3(0.35f, cellHeight, 6f), Quaternion.identity, wallMat);
                CreateBox(parent, $"{cellNamePrefix}_Wall_W", new Vector3(cx - 3.6f, yBase + cellHeight * 0.5f, -5.5f), new Vector3(0.35f, cellHeight, 6f), Quaternion.identity, wallMat);

                // South cells are numbered 4 to 6 so their frontage object names stay distinct
                // from the north cells' 1 to 3.
                BuildCellFrontage(parent, cx, yBase, cellHeight, false, i + 4);
            }

            // The sign hangs over the middle of the hub, at the central cell column x = 38.
            CreateRoomSign(parent, "SKINWALKER TUTUKLAMA BLOKU // SEKTÖR 4", new Vector3(38f, yBase + 2.8f, 0f));
        }

        private void BuildCellFrontage(Transform parent, float cx, float y, float wallH, bool isNorth, int cellIndex)
        {
            // zFront is the hub's long edge, shared with the open side of the cell floor. The
            // posts are each 2.4 wide and centred at cx ± 2.4, so they fill cx ± 1.2 to cx ± 3.6
            // out to the side walls. This leaves a 2.4-wide opening in the middle, under the
            // lintel.
            float zFront = isNorth ? 2.5f : -2.5f;
            
            // Metal bar frontage
            // Left bar column
            CreateBox(parent, $"Cell_Post_L_{cellIndex}", new Vector3(cx - 2.4f, y + wallH * 0.5f, zFront), new Vector3(2.4f, wallH, 0.35f), Quaternion.identity, wallMat);
            // Right bar column
            CreateBox(parent, $"Cell_Post_R_{cellIndex}", new Vector3(cx + 2.4f, y + wallH * 0.5f, zFront), new Vector3(2.4f, wallH, 0.35f), Quaternion.identity, wallMat);
            // Top bridge
            CreateBox(parent, $"Cell_Lintel_{cellIndex}", new Vector3(cx, y + wallH - 0.4f, zFront), new Vector3(2.4f, 0.8f, 0.35f), Quaternion.identity, wallMat);
            
            // Passage bars spanning central opening
            // Counted by an integer so rounding cannot drop the last of the five bars.
            for (int bar = 0; bar < 5; bar++)
            {
                // Five bars sit at offsets -0.9, -0.45, 0, 0.45 and 0.9 from cx, all inside the
                // opening from cx - 1.2 to cx + 1.2.
                float rx = cx - 0.9f + bar * 0.45f;
                // The built-in cylinder is 2 units tall at scale 1, so a y scale of 1.3 gives a
                // 2.6-long bar from y to y + 2.6. That is just under the lintel's lower edge at y
                // + 2.8 for 3.6-high cells. Bar names embed the x position, which is unique within
                // a cell.
                CreateCylinder(parent, $"Cell_Bar_{cellIndex}_{rx}", new Vector3(rx, y + 1.3f, zFront), new Vector3(0.08f, 1.3f, 0.08f), metalMat);
            }

            // Central containment platform
            float pz = isNorth ? 5.5f : -5.5f;
            // Scale (2.5, 0.3, 2.5) makes a disc 2.5 across and 0.6 high. Centred 0.3 up, it rests
            // on y in the middle of the cell floor.
            CreateCylinder(parent, $"Containment_Platform_{cellIndex}", new Vector3(cx, y + 0.3f, pz), new Vector3(2.5f, 0.3f, 2.5f), metalMat);
        }

        // -------------------------------------------------------------------------
        // FLOOR -1 LAYOUT (Basement Section)
        // -------------------------------------------------------------------------
        private void BuildFloorMinus1(Transform parent)
        {
            // The basement sits 4.5 below ground, matching the spiral staircase's heightDelta of
            // -4.5.
            float yBase = -4.5f;
            float basementHeight = 3.4f;

            // 1. BASEMENT MAIN UTILITY TUNNEL
            CreateCorridor(parent, "Corridor_Basement_Main", new Vector3(3f, yBase, -23f), new Vector3(3.2f, 0.2f, 14f), basementHeight, false, false);

            // 2. KİLİTLİ DEPO 2 (room connected to basement hallway)
            CreateRoomVolume(parent, "Room_Locked_2", new Vector3(-6f, yBase, -19f), new Vector3(8f, 0.2f, 6f), basementHeight, false, true, false, false);
            // Storage 2 spans x = -10 to -2; its open east side and this door are both at x = -2.
            CreateDoorway(parent, "Locked_Door_2", new Vector3(-2f, yBase, -19f), Vector3.right, lockedDoorMat, "[LOCK 2] SECURE STORAGE");
            CreateRoomSign(parent, "KİLİTLİ DEPO 2", new Vector3(-6f, yBase + 2.2f, -19f));

            // KİLİTLİ RESTRİCTED COMPARTMENT ("?" locked room)
            CreateRoomVolume(parent, "Room_Locked_Question", new Vector3(9f, yBase, -19f), new Vector3(6f, 0.2f, 6f), basementHeight, false, false, false, true);
            // The vault spans x = 6 to 12 and is open only on the west, at x = 6, where this door
            // stands.
            CreateDoorway(parent, "Locked_Door_Question", new Vector3(6f, yBase, -19f), Vector3.right, lockedDoorMat, "[LOCK ?] RESTRICTED VAULT");

            // 3. JENERATÖR ODASI & TESİSAT (right side branch)
            CreateCorridor(parent, "Corridor_To_Generator", new Vector3(7.5f, yBase, -12f), new Vector3(9f, 0.2f, 2.8f), basementHeight, true, true);
            // The generator room spans x = 12 to 24 and z = -16 to -8. Its open west side at x =
            // 12 meets the east end of the corridor just built, which runs x = 3 to 12.
            CreateRoomVolume(parent, "Room_Generator_And_Utilities", new Vector3(18f, yBase, -12f), new Vector3(12f, 0.2f, 8f), basementHeight, false, false, false, true);
            
            // Draw simple generator machinery cubes
            CreateBox(parent, "Gen_Unit_A", new Vector3(22f, yBase + 1.25f, -10f), new Vector3(2.5f, 2.5f, 3.5f), Quaternion.identity, genMat);
            CreateBox(parent, "Gen_Unit_B", new Vector3(22f, yBase + 1.25f, -14f), new Vector3(2.5f, 2.5f, 3.5f), Quaternion.identity, genMat);
            // Rotating 90° about Z lays the cylinder along X. With a y scale of 4 it is 8 long,
            // running x = 14 to 22, 2.8 above the floor base.
            CreateCylinder(parent, "Gen_Pipe_Main", new Vector3(18f, yBase + 2.8f, -10f), new Vector3(0.5f, 4f, 0.5f), Quaternion.Euler(0f, 0f, 90f), metalMat);
            CreateRoomSign(parent, "TESİSAT VE JENERATÖR ODASI", new Vector3(18f, yBase + 2.5f, -12f));

            // 4. YEMEK DEPOSU (Food Storage)
            CreateRoomVolume(parent, "Room_Food_Storage", new Vector3(3f, yBase, -34f), new Vector3(12f, 0.2f, 8f), basementHeight, true, false, false, false);
            // Food storage spans x = -3 to 9 and z = -38 to -30. It is open to the north at z =
            // -30, where the main basement corridor (z = -30 to -16) ends. The racks stand near
            // its west and east walls.
            CreateBox(parent, "Storage_Rack_L", new Vector3(-1.8f, yBase + 1.5f, -34f), new Vector3(1.4f, 3f, 6.5f), Quaternion.identity, wallMat);
            CreateBox(parent, "Storage_Rack_R", new Vector3(7.8f, yBase + 1.5f, -34f), new Vector3(1.4f, 3f, 6.5f), Quaternion.identity, wallMat);
            // The crates reuse the door material for their colour.
            CreateBox(parent, "Crate_Stack_Center", new Vector3(3f, yBase + 0.6f, -35f), new Vector3(2.2f, 1.2f, 2.2f), Quaternion.identity, doorMat);
            CreateRoomSign(parent, "YEMEK DEPOSU", new Vector3(3f, yBase + 2.5f, -34f));
        }

        // -------------------------------------------------------------------------
        // CONNECTORS (Stairs matching vertical layout)
        // -------------------------------------------------------------------------
        private void BuildConnectors(Transform parent)
        {
            // Main staircase connecting Floor 1 to Floor 2
            BuildStraightStaircase(parent, "Stairs_Floor1_To_Floor2", new Vector3(8f, 0f, 0f), new Vector3(16f, 4.5f, 0f), 3.2f, 16);
            
            // Spiral stairs connecting Floor 1 down to Basement
            BuildSpiralStaircase(parent, "Spiral_Stairs_To_Basement", new Vector3(3f, 0f, -16f), 3.8f, -4.5f, 20);
        }

        private void BuildStraightStaircase(Transform parent, string name, Vector3 startPos, Vector3 endPos, float width, int stepCount)
        {
            GameObject stairsRoot = new GameObject(name);
            stairsRoot.transform.SetParent(parent, false);

            // Steps are equal slices of the start-to-end vector. For the floor 1 to 2 flight, (8,
            // 0, 0) to (16, 4.5, 0) in 16 steps gives steps 0.5 long and 0.28125 high.
            Vector3 delta = endPos - startPos;
            Vector3 stepSize = delta / stepCount;
            // Treads are 5% longer than the run per step (0.525 for 0.5), so neighbours overlap
            // instead of leaving seams. Only the x component is used, so the flight must run along
            // X.
            float treadDepth = Mathf.Abs(stepSize.x) * 1.05f;
            // Abs keeps heights positive for a descending flight too.
            float stepH = Mathf.Abs(stepSize.y);

            for (int i = 0; i < stepCount; i++)
            {
                // Each step's centre is placed halfway along its slice and then lowered half a
                // step, so its top sits stepH * (i + 0.5) above startPos.y. On the main flight
                // that is about 0.14 for the first step and 4.36 for the sixteenth, against an
                // upper floor base of 4.5.
                Vector3 stepPos = startPos + stepSize * (i + 0.5f);
                stepPos.y -= stepH * 0.5f;

                CreateBox(stairsRoot.transform, $"Step_{i+1}", stepPos, new Vector3(treadDepth, stepH, width), Quaternion.identity, floorMat);
            }

            // Smooth ramp collider laid over the steps
            Vector3 rampPos = (startPos + endPos) * 0.5f;
            // For the main flight the ramp is sqrt(8² + 4.5²) ≈ 9.18 long and is tilted atan2(4.5,
            // 8) ≈ 29.4°.
            float rampLength = Vector3.Distance(startPos, endPos);
            float rampAngle = Mathf.Atan2(endPos.y - startPos.y, endPos.x - startPos.x) * Mathf.Rad2Deg;

            GameObject rampObject = new GameObject(name + "_SmoothCollider");
            rampObject.transform.SetParent(stairsRoot.transform, false);
            rampObject.transform.position = rampPos + Vector3.up * 0.05f;
            // The tilt is about Z only, so any Z difference between start and end is ignored by
            // the angle; the flight has to climb along X.
            rampObject.transform.rotation = Quaternion.Euler(0f, 0f, rampAngle);
            // This object has only a collider and no mesh. It gives a smooth slope to walk over
            // the stepped boxes, which keep their own cube colliders.
            var rampCollider = rampObject.AddComponent<BoxCollider>();
            rampCollider.size = new Vector3(rampLength, 0.1f, width);

            // Metal handrails
            CreateBox(stairsRoot.transform, "Stair_Railing_Left", rampPos + Vector3.forward * (width * 0.5f) + Vector3.up * 0.8f, new Vector3(rampLength, 0.9f, 0.15f), Quaternion.Euler(0f, 0f, rampAngle), metalMat);
            // This rail and the one before it sit at the flight's sides, z ± width / 2, 0.8 above
            // the ramp midpoint. Both share the ramp's length and tilt.
            CreateBox(stairsRoot.transform, "Stair_Railing_Right", rampPos - Vector3.forward * (width * 0.5f) + Vector3.up * 0.8f, new Vector3(rampLength, 0.9f, 0.15f), Quaternion.Euler(0f, 0f, rampAngle), metalMat);
        }

        private void BuildSpiralStaircase(Transform parent, string name, Vector3 center, float radius, float heightDelta, int stepCount)
        {
            GameObject stairsRoot = new GameObject(name);
            stairsRoot.transform.SetParent(parent, false);

            // Walled spiral tunnel
            int tunnelSegments = 16;
            // Sixteen wall segments of 22.5° each go around the stair.
            float segAngle = 360f / tunnelSegments;
            
            for (int t = 0; t < tunnelSegments; t++)
            {
                // Segments 0 and 8 lie at 0° and 180°, on the +X and -X sides of the centre.
                // Skipping them leaves two gaps for entry and exit.
                if (t == 0 || t == 8) continue; // Gap for hand-rail access / entrance
                float angle = t * segAngle * Mathf.Deg2Rad;
                // Each panel is centred on the radius at the mid-height of the drop. For the
                // basement spiral that is radius 3.8 around (3, 0, -16), at y = -2.25.
                Vector3 wPos = center + new Vector3(Mathf.Cos(angle) * radius, heightDelta * 0.5f, Mathf.Sin(angle) * radius);
                // A yaw of 90° minus the segment angle turns the panel's long X axis tangent to
                // the circle.
                Quaternion wRot = Quaternion.Euler(0f, -(t * segAngle) + 90f, 0f);
                // Panels are 0.42 × radius wide (1.60 for radius 3.8), against a chord of about
                // 1.48 per 22.5° segment, so neighbours overlap slightly. Their height is
                // |heightDelta| + 3.5 = 8, spanning -6.25 to 1.75.
                CreateBox(stairsRoot.transform, $"Spiral_OuterWall_{t}", wPos, new Vector3(radius * 0.42f, Mathf.Abs(heightDelta) + 3.5f, 0.35f), wRot, wallMat);
            }

            // Center concrete pillar
            CreateCylinder(stairsRoot.transform, "Spiral_CenterPillar", center + Vector3.up * (heightDelta * 0.5f), new Vector3(0.6f, Mathf.Abs(heightDelta) * 0.5f + 2f, 0.6f), metalMat);

            // Solid step tread wedges
            float treadAngle = 360f / stepCount;
            // With 20 steps, each turns 18° and drops 0.225. With this centre at height 0, step i
            // sits at angle 18i and y = -0.225i. The last step is therefore at 342° and y =
            // -4.275, one step above the basement base.
            float treadHeight = heightDelta / stepCount;

            for (int i = 0; i < stepCount; i++)
            {
                float currentAngleDeg = i * treadAngle;
                float rad = currentAngleDeg * Mathf.Deg2Rad;
                float yPos = center.y + i * treadHeight;

                // Treads are centred 0.55 × radius (2.09) from the centre and are 0.85 × radius
                // (3.23) long. They reach from about 0.48 to 3.71, between the 0.6-wide pillar and
                // the wall panels at 3.8.
                Vector3 stepPos = center + new Vector3(Mathf.Cos(rad) * (radius * 0.55f), yPos, Mathf.Sin(rad) * (radius * 0.55f));
                // A yaw of minus the step angle points each tread's long X axis outward along its
                // radius.
                Quaternion stepRot = Quaternion.Euler(0f, -currentAngleDeg, 0f);

                CreateBox(stairsRoot.transform, $"SpiralStep_{i+1}", stepPos, new Vector3(radius * 0.85f, 0.18f, 0.85f), stepRot, floorMat);
            }
        }

        // Helper: Rectangular room volume with optional doorway openings
        private void CreateRoomVolume(Transform parent, string name, Vector3 center, Vector3 size, float wallHeight, bool openNorth, bool openEast, bool openSouth, bool openWest)
        {
            // Builds the room under its own root; the floor, ceiling and walls below are all
            // positioned in world coordinates.
            GameObject roomRoot = new GameObject(name);
            roomRoot.transform.SetParent(parent, false);

            // Floor and ceiling both use the full size: one centred on center, the other
            // wallHeight above it. size.y is the slab thickness.
            CreateBox(roomRoot.transform, $"{name}_Floor", center, size, Quaternion.identity, floorMat);
            CreateBox(roomRoot.transform, $"{name}_Ceiling", center + Vector3.up * wallHeight, size, Quaternion.identity, ceilingColorMat);

            float wTh = 0.35f;
            float halfX = size.x * 0.5f;
            float halfZ = size.z * 0.5f;
            // Walls are wallHeight tall and centred at half height, so they run from center.y up
            // to the ceiling's centre. Each side sits on the room's edge. Its flag chooses a solid
            // box or a doorway wall with a 2.4 gap in the middle of that side.
            float pY = center.y + wallHeight * 0.5f;

            // North Wall
            if (!openNorth) CreateBox(roomRoot.transform, "Wall_North", new Vector3(center.x, pY, center.z + halfZ), new Vector3(size.x, wallHeight, wTh), Quaternion.identity, wallMat);
            else CreateDoorwayWall(roomRoot.transform, "Wall_North_Doorway", new Vector3(center.x, pY, center.z + halfZ), size.x, wallHeight, false);

            // South Wall
            if (!openSouth) CreateBox(roomRoot.transform, "Wall_South", new Vector3(center.x, pY, center.z - halfZ), new Vector3(size.x, wallHeight, wTh), Quaternion.identity, wallMat);
            else CreateDoorwayWall(roomRoot.transform, "Wall_South_Doorway", new Vector3(center.x, pY, center.z - halfZ), size.x, wallHeight, false);

            // East Wall
            if (!openEast) CreateBox(roomRoot.transform, "Wall_East", new Vector3(center.x + halfX, pY, center.z), new Vector3(wTh, wallHeight, size.z), Quaternion.identity, wallMat);
            else CreateDoorwayWall(roomRoot.transform, "Wall_East_Doorway", new Vector3(center.x + halfX, pY, center.z), size.z, wallHeight, true);

            // West Wall
            if (!openWest) CreateBox(roomRoot.transform, "Wall_West", new Vector3(center.x - halfX, pY, center.z), new Vector3(wTh, wallHeight, size.z), Quaternion.identity, wallMat);
            else CreateDoorwayWall(roomRoot.transform, "Wall_West_Doorway", new Vector3(center.x - halfX, pY, center.z), size.z, wallHeight, true);
        }

        private void CreateDoorwayWall(Transform parent, string name, Vector3 center, float totalLength, float wallHeight, bool isZAxis)
        {
            float doorW = 2.4f;
            // sideLength is what remains on each side of the central 2.4 gap. For an 8-long side
            // it is (8 - 2.4) / 2 = 2.8, with the pieces centred 1.2 + 1.4 = 2.6 either side.
            // totalLength must be at least 2.4, or the side pieces get a negative scale.
            float sideLength = (totalLength - doorW) * 0.5f;
            float depth = 0.35f;

            // isZAxis is true for east and west walls, which run along Z, and false for north and
            // south walls along X. In both cases the lintel is centred wallHeight / 2 - 0.4 above
            // the wall centre, so its top is flush with the wall top and the opening is wallHeight
            // - 0.8 high.
            if (isZAxis)
            {
                // Wall is split along Z axis
                CreateBox(parent, name + "_Left", center + new Vector3(0f, 0f, -doorW * 0.5f - sideLength * 0.5f), new Vector3(depth, wallHeight, sideLength), Quaternion.identity, wallMat);
                CreateBox(parent, name + "_Right", center + new Vector3(0f, 0f, doorW * 0.5f + sideLength * 0.5f), new Vector3(depth, wallHeight, sideLength), Quaternion.identity, wallMat);
                // Top Lintel bridge
                CreateBox(parent, name + "_Lintel", center + new Vector3(0f, wallHeight * 0.5f - 0.4f, 0f), new Vector3(depth, 0.8f, doorW), Quaternion.identity, wallMat);
            }
            else
            {
                // Wall is split along X axis
                CreateBox(parent, name + "_Left", center + new Vector3(-doorW * 0.5f - sideLength * 0.5f, 0f, 0f), new Vector3(sideLength, wallHeight, depth), Quaternion.identity, wallMat);
                CreateBox(parent, name + "_Right", center + new Vector3(doorW * 0.5f + sideLength * 0.5f, 0f, 0f), new Vector3(sideLength, wallHeight, depth), Quaternion.identity, wallMat);
                // Top Lintel bridge
                CreateBox(parent, name + "_Lintel", center + new Vector3(0f, wallHeight * 0.5f - 0.4f, 0f), new Vector3(doorW, 0.8f, depth), Quaternion.identity, wallMat);
            }
        }

        // Helper: Corridor volume for the narrow hallways
        private void CreateCorridor(Transform parent, string name, Vector3 center, Vector3 size, float wallHeight, bool hasNorthWall, bool hasSouthWall)
        {
            // Unlike a room, a corridor gets no walls at its X ends, and its long north and south
            // walls appear only when their flags are set. Corridor_Hub_F1 passes false for both
            // and is open on all four sides.
            GameObject corridor = new GameObject(name);
            corridor.transform.SetParent(parent, false);

            CreateBox(corridor.transform, $"{name}_Floor", center, size, Quaternion.identity, floorMat);
            CreateBox(corridor.transform, $"{name}_Ceiling", center + Vector3.up * wallHeight, size, Quaternion.identity, ceilingColorMat);

            float halfZ = size.z * 0.5f;
            float pY = center.y + wallHeight * 0.5f;
            float wTh = 0.35f;

            if (hasNorthWall) CreateBox(corridor.transform, "Wall_North", new Vector3(center.x, pY, center.z + halfZ), new Vector3(size.x, wallHeight, wTh), Quaternion.identity, wallMat);
            if (hasSouthWall) CreateBox(corridor.transform, "Wall_South", new Vector3(center.x, pY, center.z - halfZ), new Vector3(size.x, wallHeight, wTh), Quaternion.identity, wallMat);
        }

        // Helper: Metal security door with card reader and sign
        private void CreateDoorway(Transform parent, string name, Vector3 position, Vector3 forward, Material mat, string signLabel)
        {
            GameObject dRoot = new GameObject(name);
            dRoot.transform.SetParent(parent, false);
            // The root is placed at the door position, but the children below are positioned in
            // world coordinates independently of it; they are laid out for a door facing +Z and
            // turned to face forward with the root at the end.
            dRoot.transform.position = position;

            // Steel Security Door Panels
            CreateBox(dRoot.transform, "Door_Panel_Left", position + Vector3.left * 0.55f + Vector3.up * 1.3f, new Vector3(1.1f, 2.6f, 0.15f), Quaternion.identity, mat);
            // Before the final turn, the two 1.1-wide panels meet at the door position and span
            // 2.2 along X, within the 2.4 doorway gap. They run from the base up to 2.6 above it.
            CreateBox(dRoot.transform, "Door_Panel_Right", position + Vector3.right * 0.55f + Vector3.up * 1.3f, new Vector3(1.1f, 2.6f, 0.15f), Quaternion.identity, mat);
            
            // Card reader panel
            CreateBox(dRoot.transform, "Door_Access_CardReader", position + Vector3.right * 1.3f + Vector3.up * 1.2f, new Vector3(0.2f, 0.35f, 0.1f), Quaternion.identity, metalMat);

            // Sign Placard (labels like "[1] AIRLOCK DOOR" or "[LOCK 1]")
            if (!string.IsNullOrEmpty(signLabel))
            {
                // The sign is parented to the door root, so it turns with the door.
                CreateRoomSign(dRoot.transform, signLabel, position + Vector3.up * 2.85f);
            }

            // Rotating the root turns every child about the door position, since the children keep
            // their local offsets. Every call here passes Vector3.right, which gives a yaw of 90°.
            // The panels then span along Z, fitting the east and west doorway walls that
            // CreateDoorwayWall splits along Z. The card reader's +1.3 X offset becomes 1.3 toward
            // -Z.
            dRoot.transform.rotation = Quaternion.LookRotation(forward);
        }

        // Helper: Floating sign text placard for room readability
        private void CreateRoomSign(Transform parent, string text, Vector3 pos)
        {
            GameObject signObj = new GameObject("Sign_" + text);
            signObj.transform.SetParent(parent, false);
            // pos is in world space. When the parent is a door root that is rotated afterwards,
            // the sign and its plate turn with it.
            signObj.transform.position = pos;

            // Metal Placard Base, set just behind the text so the text stands in front of it
            CreateBox(signObj.transform, "Placard_Plate", pos + Vector3.forward * 0.05f, new Vector3(3.2f, 0.55f, 0.08f), Quaternion.identity, metalMat);

            // 3D Text, drawn with the built-in font and its material
            TextMesh textComp = signObj.AddComponent<TextMesh>();
            // Adding the TextMesh also brings the MeshRenderer read on the next line. That
            // renderer needs the font's own material for the glyphs to show.
            textComp.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            signObj.GetComponent<MeshRenderer>().material = textComp.font.material;
            textComp.text = text;
            textComp.fontSize = 28;
            textComp.characterSize = 0.07f;
            // MiddleCenter anchors the text block on pos, so the label centres over the plate.
            textComp.anchor = TextAnchor.MiddleCenter;
            textComp.alignment = TextAlignment.Center;
            textComp.color = new Color(0.90f, 0.95f, 0.85f); // High visibility green-tinted text
        }

        // Primitive helpers
        private GameObject CreateBox(Transform parent, string name, Vector3 pos, Vector3 size, Quaternion rot, Material mat)
        {
            // Uses the built-in 1-unit cube, which carries a BoxCollider, so every box is solid.
            // size equals the box's world dimensions while all parents have unit scale, as the
            // roots created here do.
            GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
            go.name = name;
            go.transform.SetParent(parent, false);
            // Parenting first and then setting world position and rotation places the part at pos
            // whatever the parent's own placement. This is what lets CreateDoorway and
            // CreateRoomSign pass world coordinates under a root they later turn.
            go.transform.position = pos;
            go.transform.rotation = rot;
            go.transform.localScale = size;

            // A null material leaves the primitive's default material in place.
            if (mat != null)
            {
                Renderer rend = go.GetComponent<Renderer>();
                if (rend != null) rend.material = mat;
            }

            return go;
        }

        private GameObject CreateCylinder(Transform parent, string name, Vector3 pos, Vector3 size, Quaternion rot, Material mat)
        {
            // The built-in cylinder is 1 unit across and 2 units tall, so size.y is half the
            // length, as with the 1.3 bars that come out 2.6 long.
            GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            go.name = name;
            go.transform.SetParent(parent, false);
            go.transform.position = pos;
            go.transform.rotation = rot;
            go.transform.localScale = size;

            if (mat != null)
            {
                Renderer rend = go.GetComponent<Renderer>();
                if (rend != null) rend.material = mat;
            }

            return go;
        }

        private GameObject CreateCylinder(Transform parent, string name, Vector3 pos, Vector3 size, Material mat)
        {
            // Identity rotation keeps the cylinder upright, with its length along Y.
            return CreateCylinder(parent, name, pos, size, Quaternion.identity, mat);
        }

        // Styled helpers
        private Material ceilingColorMat;
        /// <summary>
        /// This field, ceilingColorMat just above, and the six at the top of the class make up the
        /// full set that InitializeMaterials destroys and recreates. The helpers read them
        /// directly.
        /// </summary>
        private Material cellColorMat;
    }
}
