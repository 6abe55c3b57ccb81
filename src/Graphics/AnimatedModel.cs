/*
 * Loads an animated frame hierarchy from an .x file in the models directory and draws it, animates
 * it and tests rays against it. Loading uses a custom allocator that builds frames and mesh
 * containers, and each container's materials are shared through a list of already loaded
 * materials. Six clones of the root animation controller let up to seven users of one model run
 * the same animation at staggered time offsets, picked by an index taken modulo seven. Drawing and
 * collision walk sibling and child frames recursively, multiplying each frame's transform onto the
 * parent matrix. When a plain D3DMesh is present instead, rendering, collision and disposal defer
 * to the base Model. The static currentLoadingModelName is set before loading so that mesh
 * container construction can read which model it belongs to.
 */
using System;
using Direct3D = Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RocketRacer.Helpers;
using RocketRacer.Shaders;
using RocketRacer.Game.IngameMessage;
using System.IO;
using System.Windows.Forms;

namespace RocketRacer.Graphics {
    /// <summary>
    /// Animated mesh
    /// </summary>
    public class AnimatedModel : Model {

        /// <summary>
        /// Number of cloned controllers; with the root controller this gives seven slots, which is
        /// why the slot arithmetic uses modulo NumberOfAdditionalAnimationControllers + 1.
        /// </summary>
        private const int NumberOfAdditionalAnimationControllers = 6;
        /// <summary>
        /// Seconds added per slot index in AnimateCustom, so slot 3 runs 3 * 1.2145 = 3.6435 s
        /// ahead of slot 0.
        /// </summary>
        private const float AnimationOffsetPerController = 1.2145f;

        /// <summary>
        /// Starts as an empty root frame, so checks of FrameHierarchy against null work even when
        /// loading failed or never ran.
        /// </summary>
        private AnimationRootFrame rootFrame = new AnimationRootFrame();
        private AnimationController[] additionalAnimationControllers = new AnimationController[NumberOfAdditionalAnimationControllers];
        /// <summary>
        /// Target animation time per slot; the seven entries match the root controller plus the six
        /// clones.
        /// </summary>
        private float[] currentAnimationTime = new float[7];

        /// <summary>
        /// Static because CustomMeshContainer constructors run inside LoadHierarchyFromFile and
        /// have no reference to the model being loaded, so they read the name from here.
        /// </summary>
        private static string currentLoadingModelName = "";

        /// <summary>
        /// Seconds subtracted from a controller's time in IsAtAnimationFrame0; set from the file
        /// name in the constructor, and other models keep 0.
        /// </summary>
        private float subAnimationArcadeGateTime;

        /// <summary>
        /// Set once any AdvanceTime call throws; after that neither Animate nor AnimateCustom
        /// advances any controller of this model again.
        /// </summary>
        private bool animationControllerNoLongerValid = false;

        public override bool Valid {
            get {
                // True if either a frame hierarchy was loaded or the base model holds a plain
                // mesh.
                return (rootFrame.FrameHierarchy != null) ||
                       (this.D3DMesh != null);
            }
        }

        public override Material FirstMaterial {
            get {
                if (rootFrame.FrameHierarchy == null) {
                    Log.Write("Can't get first material, frame is not loaded!");
                    return null;
                }
                // Follows only the first-child chain, never siblings, until a frame carrying a
                // CustomMeshContainer is found; the result is that container's first material, or
                // null when no such container exists or it has no materials.
                Frame curFrame = rootFrame.FrameHierarchy;
                if (curFrame != null) {
                    CustomMeshContainer curContainer = curFrame.MeshContainer as CustomMeshContainer;
                    while ((curContainer == null) &&
                           (curFrame.FrameFirstChild != null)) {
                        curContainer = curFrame.FrameFirstChild.MeshContainer as CustomMeshContainer;
                        curFrame = curFrame.FrameFirstChild;
                    }
                    // Found one
                    if (curContainer != null && curContainer.Materials != null &&
                        curContainer.Materials.Length > 0)
                        return curContainer.Materials[0];
                }
                return null;
            }
        }

        public Frame FirstFrame {
            get {
                return rootFrame.FrameHierarchy;
            }
        }

        public CustomMeshContainer FirstCustomMeshContainer {
            get {
                // Needs a loaded hierarchy, since FirstFrame is dereferenced; it looks only at the
                // top frame's own container and gives null if that is not a CustomMeshContainer.
                return FirstFrame.MeshContainer as CustomMeshContainer;
            }
        }

        /// <summary>
        /// Create animated model
        /// </summary>
        /// <param name="setFilename">Mesh name to load</param>
        public AnimatedModel(string setFilename)
        {
            // A name without an extension gets ".x" appended, so "GateArcade3" is looked up as
            // "GateArcade3.x".
            if (StringHelper.GetExtension(setFilename).Length == 0)
                setFilename = setFilename + ".x";
            modelFilename = setFilename;

            string filename = Path.Combine(Directories.ModelsDirectory, modelFilename);
            // A missing file makes the constructor return early with error set, leaving rootFrame
            // empty so Valid stays false unless a plain mesh is present.
            if (File.Exists(filename) == false) {
                error = "File " + modelFilename + " does not exists!";
                Log.Write("Failed to load animated model: " + error);
                return;
            }
            try {
                // Create a custom hierarchy filled with your metadata
                currentLoadingModelName = modelFilename;
                rootFrame = Mesh.LoadHierarchyFromFile(filename,              // IN: Filename
                        MeshFlags.Managed,                  // IN: Creation flags
                        GraphicForm.DirectXDevice,          // IN: Direct3D device
                        new CustomAllocateHierarchy(),      // IN: Memory allocator
                        null                                // IN: User data
                        );

                // Get additional animation controllers two create very unique arcade gates.
                for (int i = 0; i < NumberOfAdditionalAnimationControllers; i++) {
                    // Clones exist only when the file supplies an animation controller; each clone
                    // gets capacity 10 for outputs, sets, tracks and events and keeps its own time
                    // apart from the root controller.
                    if (rootFrame.AnimationController != null) {
                        additionalAnimationControllers[i] = rootFrame.AnimationController.Clone(
                            10,  // MaxNumAnimationOutputs
                            10,  // MaxNumAnimationSets
                            10,  // MaxNumTracks
                            10); // MaxNumEvents
                    }
                }

                // Bounding sphere over the whole hierarchy; a radius of exactly 0 is raised to
                // 0.01 so the model never reports a zero-sized sphere.
                objectRadius = Frame.CalculateBoundingSphere(
                                        rootFrame.FrameHierarchy,
                                        out objectCenter);

                if (objectRadius == 0)
                    objectRadius = 0.01f;

                CalcObjectMatrix();

                // Setup arcade gate spin because they have more than one animation set active
                if (StringHelper.Contains(modelFilename, "GateArcade3"))
                    subAnimationArcadeGateTime = -0.25f;
                else if (StringHelper.Contains(modelFilename, "GateArcade2"))
                    subAnimationArcadeGateTime = 0.0f;
                else if (StringHelper.Contains(modelFilename, "GateArcade"))
                    subAnimationArcadeGateTime = 0.5f;
            } catch (System.Exception e) {
                // Load failures do not leave the constructor; the message is kept in error and the
                // full exception is logged.
                error = e.Message;
                Log.Write("Failed to load animated model " + modelFilename +
                    ", can't display model! Error: " + e.ToString());
            }
        }

        public bool IsAtAnimationFrame0(int aniControllerIndex) {
            // Maps any index onto one of seven slots, where 0 is the root controller and 1 to 6
            // are the clones; for example index 9 gives 9 % 7 = 2, which selects
            // additionalAnimationControllers[1].
            int controllerIndex = aniControllerIndex % (NumberOfAdditionalAnimationControllers + 1);
            AnimationController curController = controllerIndex == 0 ?
                rootFrame.AnimationController :
                additionalAnimationControllers[controllerIndex - 1];
            double curTime = curController.Time - subAnimationArcadeGateTime;
            // Only animation set 0 defines the cycle length; a zero period means there is no
            // cycle, so the method answers false.
            double curPeriod = curController.GetAnimationSet(0).Period;
            if (curPeriod == 0)
                return false;
            // The modulo is taken on whole ticks of 1/10000 s: time 7.3 with period 2.0 gives
            // 73000 % 20000 = 13000, which is 1.3 s into the cycle.
            curTime = (int)(curTime * 10000) %
                      (int)(curPeriod * 10000)
                      / 10000f;
            // A time still below the offset leaves a negative remainder, so move it into the cycle.
            if (curTime < 0)
                curTime += curPeriod;
            // True when the wrapped time lies within the last frame's duration, meaning the cycle
            // restarted during the latest frame; at 16 ms per frame, 0.01 s counts and 0.02 s does
            // not.
            return (curTime < ElapsedTime.MsLastFrame / 1000f);
        }

        /// <summary>
        /// Does also dispose the animation root frame.
        /// </summary>
        public override void Dispose() {
            // With a plain mesh the base Dispose handles everything and the hierarchy is not
            // touched.
            if (D3DMesh != null) {
                base.Dispose();
                return;
            }

            // Frees the hierarchy through a fresh allocator, then the root controller and each
            // clone; the clones are separate objects and need their own Dispose.
            if (rootFrame.FrameHierarchy != null)
                Frame.Destroy(
                    rootFrame.FrameHierarchy,      // IN: Destroy everything starting at this top-level Frame
                    new CustomAllocateHierarchy()  // IN: Responsible for freeing memory
                    );
            if (rootFrame.AnimationController != null)
                rootFrame.AnimationController.Dispose();
            foreach (AnimationController controller in additionalAnimationControllers)
                if (controller != null)
                    controller.Dispose();
        }

        /// <summary>
        /// Just let it animate.
        /// </summary>
        public void Animate(float animationSpeedFactor) {
            if (rootFrame.AnimationController != null &&
                animationControllerNoLongerValid == false) {
                // Targets an absolute time of speed factor times total elapsed seconds rather than
                // adding the frame delta; factor 2 at 5000 ms total targets 10 s.
                currentAnimationTime[0] = (animationSpeedFactor * ElapsedTime.MsTotal) / 1000f;
                // Avoid overflow
                if (currentAnimationTime[0] > 1e+15) {
                    currentAnimationTime[0] = 0;
                    rootFrame.AnimationController.ResetTime();
                }

                // AdvanceTime takes a relative step, so the gap to the controller's current time
                // is passed; clamping it at 0 keeps the animation from running backwards, for
                // example after the speed factor is lowered.
                double delta = currentAnimationTime[0] -
                    rootFrame.AnimationController.Time;

                if (delta < 0)
                    delta = 0;

                try {
                    rootFrame.AnimationController.AdvanceTime(delta);
                } catch {
                    // Possible reason: xinc is wrong
                    animationControllerNoLongerValid = true;
                }
            }
        }

        /// <summary>
        /// Just let it animate
        /// </summary>
        public void Animate() {
            // Plays at speed factor 1, the rate Render uses.
            Animate(1.0f);
        }

        /// <summary>
        /// Drives one slot, the root controller or a clone, to total elapsed seconds plus index *
        /// AnimationOffsetPerController, so instances sharing this model show different phases; no
        /// speed factor is applied here.
        /// </summary>
        public void AnimateCustom(int aniControllerIndex) {
            if (rootFrame.AnimationController != null &&
                animationControllerNoLongerValid == false) {
                // Same modulo-seven slot mapping as IsAtAnimationFrame0.
                aniControllerIndex %= (NumberOfAdditionalAnimationControllers + 1);
                AnimationController curController = aniControllerIndex == 0 ?
                    rootFrame.AnimationController :
                    additionalAnimationControllers[aniControllerIndex - 1];
                // Slot 2 at 10 s total targets 2 * 1.2145 + 10 = 12.429 s.
                currentAnimationTime[aniControllerIndex] =
                    (aniControllerIndex * AnimationOffsetPerController) +
                    (ElapsedTime.MsTotal / 1000f);

                // Avoid overflow
                if (currentAnimationTime[aniControllerIndex] > 1e+15) {
                    currentAnimationTime[aniControllerIndex] = 0;
                    rootFrame.AnimationController.ResetTime();
                }

                // Same relative step and clamp as Animate, applied to the chosen controller.
                double delta = currentAnimationTime[aniControllerIndex] -
                    curController.Time;

                if (delta < 0)
                    delta = 0;

                try {
                    curController.AdvanceTime(delta);
                } catch {
                    // Possible reason: xinc is wrong
                    animationControllerNoLongerValid = true;
                }
            }
        }

        /// <summary>
        /// Draw mesh container
        /// </summary>
        private void DrawFrameRecursively(Frame frame, Matrix parentMatrix) {
            // Walks the linked list of containers on this frame; the walk ends at the first entry
            // that is not a CustomMeshContainer.
            for (CustomMeshContainer container = frame.MeshContainer as CustomMeshContainer;
                 container != null;
                 container = container.NextContainer as CustomMeshContainer) {
                // A frame's world matrix is its local transform multiplied by the accumulated
                // parent matrix, so the local transform is applied first.
                Matrix combinedWorldMatrix = frame.TransformationMatrix *
                    parentMatrix;
                if (container.Materials != null) {
                    for (int i = 0; i < container.Materials.Length; i++) {
                        if (container.Materials[i] != null) {
                            // World matrix and material are set again before each subset, so
                            // DrawSubset(i) always draws with material i; subsets whose material
                            // slot is null are not drawn.
                            GraphicForm.WorldMatrix = combinedWorldMatrix;
                            container.Materials[i].SelectWithoutShader();
                            container.MeshData.Mesh.DrawSubset(i);
                        }
                    }
                }
            }

            // Siblings receive the unchanged parent matrix, while children receive this frame's
            // transform combined with it.
            if (frame.FrameSibling != null)
                DrawFrameRecursively(frame.FrameSibling, parentMatrix);
            if (frame.FrameFirstChild != null)
                DrawFrameRecursively(frame.FrameFirstChild,
                                     frame.TransformationMatrix * parentMatrix);
        }

        /// <summary>
        /// Render object
        /// </summary>
        public override void Render(Matrix renderMatrix) {
            // A plain mesh is drawn by the base Model without any animation.
            if (D3DMesh != null) {
                base.Render(renderMatrix);
                return;
            }
            // Render advances the root animation at speed 1 before drawing; RenderWithShader and
            // RenderWithoutShader draw the current pose without animating.
            Animate();
            // Display mesh
            DrawFrameRecursively(rootFrame.FrameHierarchy,
                                 this.objectMatrix * renderMatrix);
        }

        /// <summary>
        /// Draw mesh container with advanced parallax shader
        /// </summary>
        private void DrawFrameRecursivelyWithShader(Frame frame, Matrix parentMatrix,
            ParallaxShader shader) {
            for (CustomMeshContainer container = frame.MeshContainer as CustomMeshContainer;
                 container != null;
                 container = container.NextContainer as CustomMeshContainer) {
                // The world matrix is pushed to the effect and committed per container because the
                // effect pass is already active; materials are not selected here, and only null
                // material slots are skipped.
                shader.WorldMatrix = frame.TransformationMatrix *
                    parentMatrix;
                shader.D3DEffect.CommitChanges();
                if (container.Materials != null) {
                    for (int i = 0; i < container.Materials.Length; i++) {
                        if (container.Materials[i] != null) {
                            container.MeshData.Mesh.DrawSubset(i);
                        }
                    }
                }
            }

            if (frame.FrameSibling != null)
                DrawFrameRecursivelyWithShader(frame.FrameSibling, parentMatrix, shader);
            if (frame.FrameFirstChild != null)
                DrawFrameRecursivelyWithShader(frame.FrameFirstChild,
                                     frame.TransformationMatrix * parentMatrix, shader);
        }

        /// <summary>
        /// Render with parallax shader
        /// Does not need to commit technique, because already done
        /// Does NOT call render, caller must do that!
        /// </summary>
        public void RenderWithShader(Matrix parentMatrix, ParallaxShader shader) {
            // Starts from FirstFrame, so a hierarchy must be loaded; unlike Render there is no
            // plain-mesh fallback and no animation step.
            DrawFrameRecursivelyWithShader(this.FirstFrame,
                                 this.objectMatrix * parentMatrix, shader);
        }

        /// <summary>
        /// Draw mesh container without shader
        /// </summary>
        private void DrawFrameRecursivelyWithoutShader(Frame frame, Matrix parentMatrix) {
            for (CustomMeshContainer container = frame.MeshContainer as CustomMeshContainer;
                 container != null;
                 container = container.NextContainer as CustomMeshContainer) {
                // Only the device world matrix is set; material and texture state stay as the
                // caller left them.
                GraphicForm.WorldMatrix = frame.TransformationMatrix *
                    parentMatrix;
                if (container.Materials != null) {
                    for (int i = 0; i < container.Materials.Length; i++) {
                        if (container.Materials[i] != null) {
                            container.MeshData.Mesh.DrawSubset(i);
                        }
                    }
                }
            }

            if (frame.FrameSibling != null)
                DrawFrameRecursivelyWithoutShader(frame.FrameSibling, parentMatrix);
            if (frame.FrameFirstChild != null)
                DrawFrameRecursivelyWithoutShader(frame.FrameFirstChild,
                                     frame.TransformationMatrix * parentMatrix);
        }

        /// <summary>
        /// Without shader
        /// </summary>
        public void RenderWithoutShader(Matrix parentMatrix) {
            // Draws the hierarchy's current pose with the caller's render state, without animating
            // and without a plain-mesh fallback.
            DrawFrameRecursivelyWithoutShader(this.FirstFrame,
                                 this.objectMatrix * parentMatrix);
        }

        /// <summary>
        /// Reset animation
        /// </summary>
        public void ResetAnimation() {
            // Touches only slot 0 and the root controller; after ResetTime, AdvanceTime(0) applies
            // the pose at time 0, and the clones keep their own times.
            currentAnimationTime[0] = 0;
            rootFrame.AnimationController.ResetTime();
            rootFrame.AnimationController.AdvanceTime(0);
        }

        /// <summary>
        /// Check for collisions
        /// </summary>
        public override bool CheckForCollision(Matrix matrix, Vector3 rayOrigin,
            Vector3 rayDir, out float hitDistance) {
            // A plain mesh is tested by the base Model instead of walking the hierarchy.
            if (d3dMesh != null)
                return base.CheckForCollision(matrix, rayOrigin, rayDir, out hitDistance);

            bool foundCollision = false;
            // Stays float.MaxValue when no container is hit.
            hitDistance = float.MaxValue;
            CheckForCollisionRecursive(this.FirstFrame, this.objectMatrix * matrix,
                rayOrigin, rayDir, ref foundCollision, ref hitDistance);
            if (foundCollision) {
                return true;
            }
            return false;
        }


        private void CheckForCollisionRecursive(Frame frame, Matrix parentMatrix,
            Vector3 rayOrigin, Vector3 rayDir, ref bool foundCollision,
            ref float hitDistance) {
            for (CustomMeshContainer container = frame.MeshContainer as CustomMeshContainer;
                 container != null;
                 container = container.NextContainer as CustomMeshContainer) {
                Matrix combinedWorldMatrix = frame.TransformationMatrix *
                    parentMatrix;

                // The ray is moved into the mesh's own space by inverting the combined world
                // matrix, because Mesh.Intersect tests against untransformed vertices; the origin
                // is transformed as a point and the direction as a normal.
                Matrix invMat = Matrix.Invert(combinedWorldMatrix);
                Vector3 worldRayPos = Vector3.TransformCoordinate(rayOrigin, invMat);
                Vector3 worldRayDir = Vector3.TransformNormal(rayDir, invMat);

                IntersectInformation hitInformation;
                if (container.MeshData.Mesh.Intersect(worldRayPos, worldRayDir,
                    out hitInformation)) {
                    // The first hit is taken as it is; later hits replace it only when positive
                    // and closer, so hits at 5 and then 3 keep 3, and a later -1 is ignored.
                    if (foundCollision) {
                        if (hitInformation.Dist > 0 &&
                            hitInformation.Dist < hitDistance) {
                            hitDistance = hitInformation.Dist;
                        }
                    } else {
                        hitDistance = hitInformation.Dist;
                    }
                    foundCollision = true;
                }
            }

            // Same traversal as drawing: siblings share the parent matrix, children get this
            // frame's transform applied.
            if (frame.FrameSibling != null)
                CheckForCollisionRecursive(frame.FrameSibling, parentMatrix,
                    rayOrigin, rayDir, ref foundCollision, ref hitDistance);
            if (frame.FrameFirstChild != null)
                CheckForCollisionRecursive(frame.FrameFirstChild,
                    frame.TransformationMatrix * parentMatrix, rayOrigin,
                    rayDir, ref foundCollision, ref hitDistance);
        }

        /// <summary>
        /// Custom frame
        /// </summary>
        public class CustomFrame : Frame {
            /// <summary>
            /// Just the standard constructor
            /// </summary>
            public CustomFrame()
                : base() {
            }

            /// <summary>
            /// Create custom frame
            /// </summary>
            /// <param name="setName">frame name</param>
            public CustomFrame(string setName)
                : base() {
                // Keeps the frame name from the file on the created frame.
                this.Name = setName;
            }
        }

        /// <summary>
        /// Custom allocation hierarchy
        /// </summary>
        public class CustomAllocateHierarchy : AllocateHierarchy {
            public CustomAllocateHierarchy()
                : base() {
            }

            /// <summary>
            /// Create custom frame
            /// </summary>
            public override Frame CreateFrame(string name) {
                // LoadHierarchyFromFile calls this for every frame, so the whole hierarchy
                // consists of CustomFrame objects.
                return new CustomFrame(name);
            }

            /// <summary>
            /// Create custom mesh container
            /// </summary>
            public override MeshContainer CreateMeshContainer(
                string name,
                MeshData meshData,
                ExtendedMaterial[] materials,
                EffectInstance[] effectInstances,
                GraphicsStream adjacency, SkinInformation skinInfo) {
                // Every container in the hierarchy becomes a CustomMeshContainer, which the draw
                // and collision loops rely on through their casts.
                return new CustomMeshContainer(
                    name,
                    meshData,
                    materials,
                    effectInstances,
                    adjacency,
                    skinInfo);
            }
        }

        #region Custom mesh container
        /// <summary>
        /// Custom mesh container
        /// </summary>
        public class CustomMeshContainer : MeshContainer {
            /// <summary>
            /// Materials for the mesh in this container
            /// </summary>
            private Material[] materials = null;
            /// <summary>
            /// Nummer of attributes
            /// </summary>
            private int numberOfAttributes;
            /// <summary>
            /// Additional information
            /// </summary>
            private Frame[] frameMatrices = null;

            /// <summary>
            /// Create a custom mesh container
            /// </summary>
            /// <param name="setName">mesh name</param>
            /// <param name="setMeshData">mesh data</param>
            /// <param name="setMaterials">materials</param>
            /// <param name="setEffectInstances">D3D effect instanmces</param>
            /// <param name="setAdjacency">adjacency buffer</param>
            public CustomMeshContainer(string setName,
                MeshData setMeshData,
                ExtendedMaterial[] setMaterials,
                EffectInstance[] setEffectInstances,
                GraphicsStream setAdjacency,
                SkinInformation setSkinInfo) {

                // Check if this mesh container can be loaded
                if ((setMeshData.Mesh == null) ||
                    (setMeshData.Mesh.VertexFormat == 0)) {
                    // An unusable mesh leaves the container without name, materials or mesh data;
                    // Materials is then null and the draw loops skip it.
                    return; // Can't be loaded
                }

                try {
                    this.Name = setName;
                    this.SetMaterials(setMaterials);
                    this.SetEffectInstances(setEffectInstances);
                    this.SetAdjacency(setAdjacency);
                    this.SkinInformation = setSkinInfo;

                    // Get all materials
                    materials = new Material[setMaterials.Length];
                    // Builds one Material per attribute entry of the .x material list, so material
                    // index i matches subset i in DrawSubset.
                    for (int i = 0; i < setMaterials.Length; i++) {
                        // Starts from the texture name given in the .x material.
                        string texFilename = StringHelper.ExtractFilename(
                            setMaterials[i].TextureFilename, false);
                        
                        // Check also for diffuseTexture in effect file
                        if (setEffectInstances != null &&
                            i < setEffectInstances.Length &&
                            !String.IsNullOrEmpty(setEffectInstances[i].EffectFilename)) {
                            // A diffuseTexture default of string type in the effect instance
                            // overrides that name; if several defaults match, the last one wins.
                            EffectDefault[] defaults = setEffectInstances[i].GetDefaults();
                            foreach (EffectDefault def in defaults) {
                                if (StringHelper.Compare(def.ParameterName, "diffuseTexture")) {
                                    Object data = def.Data;
                                    if (data != null && data.GetType() == typeof(string)) {
                                        texFilename = StringHelper.ExtractFilename((string)data, false);
                                    }
                                }
                            }
                        }

                        // The first already loaded material whose diffuse texture file name
                        // matches is shared instead of loading a new one; materials without a
                        // diffuse texture are never matched.
                        foreach (Material alreadyLoadedMat in alreadyLoadedMaterials) {
                            if (alreadyLoadedMat.diffuseTexture != null &&
                                StringHelper.Compare(StringHelper.ExtractFilename(alreadyLoadedMat.diffuseTexture.Filename, false),
                                    texFilename)) {
                                materials[i] = alreadyLoadedMat;
                                break;
                            }
                        }
                        // Without a match, a material is built from the effect instance when one
                        // with a file name exists, otherwise from the plain .x material, and it is
                        // added to the shared list so later lookups can reuse it.
                        if (materials[i] == null) {
                            if (setEffectInstances != null && i < setEffectInstances.Length &&
                                !String.IsNullOrEmpty(setEffectInstances[i].EffectFilename)) {
                                materials[i] = new Material(setEffectInstances[i], setMaterials[i]);
                            }
                            if (materials[i] == null)
                                materials[i] = new Material(setMaterials[i]);
                            alreadyLoadedMaterials.Add(materials[i]);
                        }
                    }

                    // The mesh goes in by ref because generation may replace it, and the result is
                    // written back into MeshData, which the draw and collision code read.
                    Direct3D.Mesh curMesh = setMeshData.Mesh;
                    // Only use tangents for specific objects
                    Model.GenerateNormalsAndTangentsIfNotPresent(ref curMesh,
                        Model.IsRocketMode(currentLoadingModelName) == false);
                    setMeshData.Mesh = curMesh;
                    this.MeshData = setMeshData;
                } catch (System.Exception e) {
                    // Keep the loaded mesh, so drawing and collision still find it.
                    this.MeshData = setMeshData;
                    Log.Write("Failed to load the animated model meshes: " + e.ToString());
                }
            }

            /// <summary>
            /// Materials for mesh
            /// </summary>
            public Material[] Materials {
                get {
                    // Null when the constructor returned early on an unusable mesh.
                    return materials;
                }
            }

            /// <summary>
            /// Frame matrices
            /// </summary>
            public Frame[] FrameMatrices {
                get { return frameMatrices; }
                set { frameMatrices = value; }
            }

            /// <summary>
            /// Number of attributes
            /// </summary>
            public int NumberOfAttributes {
                get { return numberOfAttributes; }
            }

        }
        #endregion
    }
}
