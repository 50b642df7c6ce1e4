/*
 * Draws the MeshFilter's mesh through this object's CanvasRenderer, keeping the MeshRenderer
 * disabled. Each LateUpdate hands the current shared mesh to the CanvasRenderer. It re-copies the
 * renderer's materials only when their count, null slots, shader or main texture differ from the
 * last copies. The copies belong to this component and are destroyed whenever they are replaced or
 * the component is destroyed.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace TalreBex.UI {
	[RequireComponent(typeof(CanvasRenderer), typeof(MeshFilter), typeof(MeshRenderer))]
	[ExecuteInEditMode]
	public class MeshRendererToCanvasRenderer : MonoBehaviour {
		/// <summary>
		/// Copies made from the MeshRenderer's shared materials, compared against those materials
		/// every frame.
		/// </summary>
		public Material[] Materials;

		private readonly Dictionary<Type, Component> cache = new Dictionary<Type, Component>();

		public T Get<T>() where T : Component {
			var type = typeof(T);
			Component comp;
			if (!cache.TryGetValue(type, out comp)) {
				comp = GetComponent<T>();
				cache.Add(type, comp);
			}

			return comp as T;
		}

		[UsedImplicitly]
		void OnEnable() {
			var mr = Get<MeshRenderer>();
			mr.enabled = false;
		}

		[UsedImplicitly]
		void Start() {
			var mr = Get<MeshRenderer>();
			mr.enabled = false;
		}


		[UsedImplicitly]
		private void LateUpdate() {
			var mf = Get<MeshFilter>();
			var mr = Get<MeshRenderer>();
			var cr = Get<CanvasRenderer>();

			#region SWF

            UnitySWF.SWF.AnimationPlayer animationPlayer = Get<UnitySWF.SWF.AnimationPlayer>();
            if (animationPlayer)
                animationPlayer.ShouldUpdateOnHide = true;

			#endregion

			mr.enabled = false;


			var c = mf.sharedMesh;
			cr.SetMesh(c);

			// Materials are re-copied when the counts on either side differ, or when any slot
			// changed to or from null, or to a different shader or main texture. Other property
			// changes that keep the same shader and texture are not picked up.
			if (Materials != null &&
			    mr.sharedMaterials.Length == Materials.Length && cr.materialCount == Materials.Length) {
				for (int i = 0; i < Materials.Length; i++) {
					var cm = Materials[i];
					var nm = mr.sharedMaterials[i];

					if (cm != nm) {
						if (cm == null ||
						    nm == null ||
						    cm.shader != nm.shader ||
						    cm.mainTexture != nm.mainTexture) {
							UpdateMaterials(mr, cr);
							break;
						}
					}
				}
			}
			else {
				UpdateMaterials(mr, cr);
			}
		}

		private void UpdateMaterials(MeshRenderer meshRenderer, CanvasRenderer canvasRenderer) {
			DestroyMaterials();
			// Only slot 0 is checked for null. If it is null, no copies are made, Materials stays
			// null, and the next LateUpdate tries again.
			if (meshRenderer.sharedMaterials[0] != null) {
				Materials = new Material[meshRenderer.sharedMaterials.Length];

				for (int i = 0; i < Materials.Length; i++) {
					Materials[i] = new Material(meshRenderer.sharedMaterials[i]);
				}

				canvasRenderer.materialCount = Materials.Length;
				for (int i = 0; i < Materials.Length; i++) {
					canvasRenderer.SetMaterial(Materials[i], i);
				}
			}
		}

		void DestroyMaterials() {
			if (Materials != null) {
				foreach (var material in Materials) {
					Destroy(material);
				}
			}

			Materials = null;
		}

		void OnDestroy() {
			DestroyMaterials();
		}

		[UsedImplicitly]
		private void OnDisable() {
			var cr = Get<CanvasRenderer>();
			cr.SetMesh(null);
			cr.Clear();

			var mr = Get<MeshRenderer>();
			mr.enabled = false;
		}
	}
}
