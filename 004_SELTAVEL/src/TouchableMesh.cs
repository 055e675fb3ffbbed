/*
 * Gives 3D renderers press feedback. Do_SetTouchableMesh prepares each MeshFeedback entry: it
 * clears fields the entry's type does not use, applies the default material, or captures default
 * and darkened pressed colors. It runs from Start when initOnStart is set, or when called
 * directly, optionally with a new entry array. Touch start and end then swap materials, set colors
 * or toggle objects per entry. On_ColorUpdated recaptures the colors after something else repaints
 * a material.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

namespace SELTAVEL
{
    public class TouchableMesh : Touchable
    {
        // Static Pressfeedback Color Multiplier
        private static readonly Color pressMultiplier = new Color(0.75f, 0.75f, 0.75f, 1);

        [Header("TouchableMesh")]
        [SerializeField] private bool initOnStart;
        [SerializeField] private MeshFeedback[] meshFeedback;
    
        protected virtual void Start()
        {
            if (initOnStart)
            {
                Do_SetTouchableMesh();
            }
        }

        /// <summary>
        /// Must run before the first touch for auto-color entries, because until then their default
        /// and pressed colors are whatever the Inspector held.
        /// </summary>
        public void Do_SetTouchableMesh()
        {
            for (int i = 0; i < meshFeedback.Length; i++)
            {
                if (meshFeedback[i].feedbackType != PressFeedback.ActiveObject)
                {
                    meshFeedback[i].pressedObject = null;
                }

                if (meshFeedback[i].feedbackType != PressFeedback.SpecificMaterial)
                {
                    meshFeedback[i].defaultMaterial = null;
                    meshFeedback[i].pressedMaterial = null;
                }

                if (meshFeedback[i].feedbackType == PressFeedback.SpecificMaterial)
                {
                    meshFeedback[i].meshRenderer.sharedMaterial = meshFeedback[i].defaultMaterial;
                }
                else if (meshFeedback[i].feedbackType == PressFeedback.AutoColor_InstancedMaterial)
                {
                    // Renderer.material hands back a per-renderer material instance, so this tint
                    // affects only this object. The shared branch below instead reads, and later
                    // tints, the sharedMaterial, which every renderer using that material also
                    // shows.
                    meshFeedback[i].defaultColor = meshFeedback[i].meshRenderer.material.color;
                    meshFeedback[i].pressedColor = meshFeedback[i].meshRenderer.material.color * pressMultiplier;
                }
                else if (meshFeedback[i].feedbackType == PressFeedback.AutoColor_SharedMaterial)
                {
                    meshFeedback[i].defaultColor = meshFeedback[i].meshRenderer.sharedMaterial.color;
                    meshFeedback[i].pressedColor = meshFeedback[i].meshRenderer.sharedMaterial.color * pressMultiplier;
                }
            }
        }

        public void Do_SetTouchableMesh(params MeshFeedback[] meshFeedback)
        {
            // The caller's array is stored by reference, so later edits to it change this
            // component's entries.
            this.meshFeedback = meshFeedback;
            Do_SetTouchableMesh();
        }

        /// <summary>
        /// Call this after a material color is changed elsewhere, so the next release restores the
        /// new color rather than the one captured earlier; only the two auto-color types are
        /// refreshed.
        /// </summary>
        public void On_ColorUpdated()
        {
            for (int i = 0; i < meshFeedback.Length; i++)
            {
                if (meshFeedback[i].feedbackType == PressFeedback.AutoColor_InstancedMaterial)
                {
                    meshFeedback[i].defaultColor = meshFeedback[i].meshRenderer.material.color;
                    meshFeedback[i].pressedColor = meshFeedback[i].meshRenderer.material.color * pressMultiplier;
                }
                else if (meshFeedback[i].feedbackType == PressFeedback.AutoColor_SharedMaterial)
                {
                    meshFeedback[i].defaultColor = meshFeedback[i].meshRenderer.sharedMaterial.color;
                    meshFeedback[i].pressedColor = meshFeedback[i].meshRenderer.sharedMaterial.color * pressMultiplier;
                }
            }
        }

        public override void Input_OnStartTouch(Vector3 worldPosition)
        {
            SetPressFeedback(true);
        }

        public override void Input_OnEndTouch()
        {
            SetPressFeedback(false);
        }

        protected virtual void SetPressFeedback(bool isDown)
        {
            for (int i = 0; i < meshFeedback.Length; i++)
            {
                if (meshFeedback[i].feedbackType == PressFeedback.ActiveObject)
                {
                    meshFeedback[i].pressedObject?.SetActive(isDown);
                    continue;
                }
                else if (meshFeedback[i].feedbackType == PressFeedback.SpecificMaterial)
                {
                    // SpecificMaterial swaps the whole shared material instead of tinting it.
                    meshFeedback[i].meshRenderer.sharedMaterial = isDown ? meshFeedback[i].pressedMaterial : meshFeedback[i].defaultMaterial;
                }
                else if (meshFeedback[i].feedbackType == PressFeedback.AutoColor_SharedMaterial)
                {
                    meshFeedback[i].meshRenderer.sharedMaterial.color = isDown ?  meshFeedback[i].pressedColor : meshFeedback[i].defaultColor;
                }
                else
                {
                    // Reached by AutoColor_InstancedMaterial and also by SpecificColor, which
                    // tints the instanced material with the colors chosen in the Inspector.
                    meshFeedback[i].meshRenderer.material.color = isDown ?  meshFeedback[i].pressedColor : meshFeedback[i].defaultColor;
                }
                
            }
        }
        
        /// <summary>
        /// Public so callers can build entries in code for Do_SetTouchableMesh; the ShowIf
        /// attributes hide fields that do not apply to the chosen type in the Inspector.
        /// </summary>
        [Serializable] public class MeshFeedback
        {
            public Renderer meshRenderer;
            public PressFeedback feedbackType;
            
            [AllowNesting, ShowIf("Editor_SpecificColor")] public Color defaultColor;
            [AllowNesting, ShowIf("Editor_SpecificColor")] public Color pressedColor;
            [AllowNesting, ShowIf("Editor_SpecificMaterial")] public Material defaultMaterial;
            [AllowNesting, ShowIf("Editor_SpecificMaterial")] public Material pressedMaterial;
            [AllowNesting, ShowIf("Editor_ActiveObject")] public GameObject pressedObject;
            protected bool Editor_SpecificColor() => feedbackType == PressFeedback.SpecificColor;
            protected bool Editor_SpecificMaterial() => feedbackType == PressFeedback.SpecificMaterial;
            protected bool Editor_ActiveObject() => feedbackType == PressFeedback.ActiveObject;
        }
        
        public enum PressFeedback
        {
            AutoColor_InstancedMaterial,
            AutoColor_SharedMaterial,
            SpecificColor,
            SpecificMaterial,
            ActiveObject,
        }
    }
}
