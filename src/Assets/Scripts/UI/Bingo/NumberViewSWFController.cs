/*
 * Builds and drives two SWF animation players for one number view, a main one and an XP one, each
 * a new GameObject under the animation layer that carries a RectTransform, an AnimationPlayer and
 * a MeshRendererToCanvasRenderer. The player fields start null and are only filled by the Check
 * methods, so CheckAnimationPlayers must run before SetAnimationData, which does not null-check
 * the player it gets. On later calls the Check methods stop and hide the existing players instead
 * of creating new ones. SetAnimationData loads the asset and shows the renderer, PlayAnimation
 * starts playback, DisablePlayer stops and hides it, and DestroySWFObjects removes both objects.
 */
using TalreBex.UI;
using System;
using UnitySWF.SWF;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Bingo {
    /// <summary>
    /// Provides functionality related to SWF animations of NumberView
    /// </summary>
    public class NumberViewSWFController {

        /// <summary>
        /// Selects which pair of player and canvas renderer the public methods act on.
        /// </summary>
        public enum PlayerType {
            Main,
            Xp
        }

        private AnimationPlayer animationPlayer;
        private AnimationPlayer xpAnimationPlayer;

        /// <summary>
        /// These start as the rects passed to the constructor and are replaced when a Check method
        /// creates a player, so until then GetPlayerRectByType and DestroySWFObjects act on the
        /// passed rects.
        /// </summary>
        private RectTransform animationPlayerRT;
        private RectTransform xpAnimationPlayerRT;

        private MeshRendererToCanvasRenderer meshToCanvas;
        private MeshRendererToCanvasRenderer xpMeshToCanvas;

        /// <summary>
        /// Created players are parented here; transform is the number view whose position they
        /// copy, and positionInBox picks the XP player's horizontal offset.
        /// </summary>
        private Transform animationLayer;
        private Transform transform;
        private FieldPositionEnum positionInBox;

        public NumberViewSWFController(RectTransform mainPlayerRect, RectTransform xpPlayerRect, Transform animationLayer, Transform transform, FieldPositionEnum positionInBox) {
            animationPlayerRT = mainPlayerRect;
            xpAnimationPlayerRT = xpPlayerRect;
            this.animationLayer = animationLayer;
            this.transform = transform;
            this.positionInBox = positionInBox;
        }

        /// <summary>
        /// Checks if there is everything for SWF animations
        /// </summary>
        public void CheckAnimationPlayers() {

            CheckMainAnimationPlayer();
            CheckExpAnimationPlayer();
        }

        /// <summary>
        /// Checks player for main animations
        /// </summary>
        public void CheckMainAnimationPlayer() {

            // Reuse path: the renderer is hidden and playback stopped, so the player stays
            // invisible until SetAnimationData enables the renderer again.
            if (animationPlayer != null) {

                meshToCanvas.enabled = false;
                animationPlayer.Stop();

            } else {

                GameObject gameObject = new GameObject("mainAnimationPlayer");

                animationPlayerRT = gameObject.AddComponent<RectTransform>();
                animationPlayer = gameObject.AddComponent<AnimationPlayer>();
                meshToCanvas = gameObject.AddComponent<MeshRendererToCanvasRenderer>();

                // Parenting comes before positioning so the scale and anchoredPosition below are
                // set relative to the animation layer.
                animationPlayerRT.SetParent(animationLayer);
                animationPlayerRT.localScale = Vector3.one;
                // Takes the view's local origin to world space, then into the local space of the
                // animation layer's parent.
                animationPlayerRT.anchoredPosition =
                    animationLayer.parent.InverseTransformPoint(
                        transform.TransformPoint(new Vector3(0f, 0f, 0f)));

                // Last sibling renders above the other children of the animation layer.
                animationPlayerRT.SetAsLastSibling();
            }
        }

        /// <summary>
        /// Checks player for Xp animations
        /// </summary>
        public void CheckExpAnimationPlayer() {

            if (xpAnimationPlayer != null) {

                xpMeshToCanvas.enabled = false;
                xpAnimationPlayer.Stop();

            } else {

                GameObject gameObject = new GameObject("xpAnimationPlayer");

                xpAnimationPlayerRT = gameObject.AddComponent<RectTransform>();
                xpAnimationPlayerRT.SetParent(animationLayer);
                xpAnimationPlayerRT.localScale = Vector2.one;

                // Offset in the view's local space: a Left box gives (35, 35), a Right box gives
                // (-35, 35), any other position gives (0, 35).
                Vector2 posAdjust = new Vector2(0f, 35f);

                if (positionInBox == FieldPositionEnum.Left) {
                    posAdjust.x = 35f;
                } else if (positionInBox == FieldPositionEnum.Right) {
                    posAdjust.x = -35f;
                }

                xpAnimationPlayerRT.anchoredPosition =
                animationLayer.parent.InverseTransformPoint(
                    transform.TransformPoint(posAdjust));

                xpAnimationPlayerRT.SetAsLastSibling();

                xpAnimationPlayer = gameObject.AddComponent<AnimationPlayer>();
                xpMeshToCanvas = gameObject.AddComponent<MeshRendererToCanvasRenderer>();
                // The XP renderer is enabled at creation, while the main one keeps its default
                // state.
                xpMeshToCanvas.enabled = true;
            }
        }

        /// <summary>
        /// Sets resources for AnimationPlayer
        /// </summary>
        /// <param name="resourcesPath">asset path in Resources</param>
        /// <param name="label">Animation label id</param>
        /// <param name="looped">Does animation need to be looped</param>
        public void SetAnimationData(PlayerType playerType, string resourcesPath, string label = "play", bool looped = false) {

            AnimationPlayer _animationPlayer = GetAnimationPlayerByType(playerType);
            MeshRendererToCanvasRenderer _meshToCanvas = GetMeshToCanvasByType(playerType);

            // Each call reloads the asset by path and resets label and loop flag, so one player
            // can be switched between animations; label defaults to "play".
            FileAsset fileAsset = Resources.Load(resourcesPath, typeof(FileAsset)) as FileAsset;
            _animationPlayer.SetData(fileAsset, label);
            _animationPlayer.enabled = true;
            _animationPlayer.IsLooped = looped;

            // This is what makes a player visible again after a Check method or DisablePlayer
            // turned its renderer off.
            if (!_meshToCanvas.isActiveAndEnabled) {
                _meshToCanvas.enabled = true;
            }
        }

        /// <summary>
        /// Returns null for a value other than Main or Xp, or when that player has not been created
        /// yet; PlayAnimation, StopAnimation and DisablePlayer return early on null.
        /// </summary>
        private AnimationPlayer GetAnimationPlayerByType(PlayerType playerType) {
            AnimationPlayer _animationPlayer = null;

            switch (playerType) {
                case PlayerType.Main:
                    _animationPlayer = animationPlayer;
                    break;
                case PlayerType.Xp:
                    _animationPlayer = xpAnimationPlayer;
                    break;
                default:
                    break;
            }

            return _animationPlayer;
        }

        private MeshRendererToCanvasRenderer GetMeshToCanvasByType(PlayerType playerType) {
            MeshRendererToCanvasRenderer _meshToCanvas = null;

            switch (playerType) {
                case PlayerType.Main:
                    _meshToCanvas = meshToCanvas;
                    break;
                case PlayerType.Xp:
                    _meshToCanvas = xpMeshToCanvas;
                    break;
                default:
                    break;
            }

            return _meshToCanvas;
        }


        /// <summary>
        /// Returns Player RectTransform by type
        /// </summary>
        public RectTransform GetPlayerRectByType(PlayerType playerType) {
            RectTransform playerRect = null;

            switch (playerType) {
                case PlayerType.Main:
                    playerRect = animationPlayerRT;
                    break;
                case PlayerType.Xp:
                    playerRect = xpAnimationPlayerRT;
                    break;
                default:
                    break;
            }

            return playerRect;
        }

        /// <summary>
        /// Destroys game objects used for SWF animations
        /// </summary>
        public void DestroySWFObjects() {

            // The fields are not cleared; once Unity finishes the destroy at the end of the frame
            // they compare equal to null, so a later Check call builds fresh players, while a call
            // in the same frame still sees the old ones.
            if (xpAnimationPlayerRT != null) {
                GameObject.Destroy(xpAnimationPlayerRT.gameObject);
            }
            if (animationPlayerRT != null) {
                GameObject.Destroy(animationPlayerRT.gameObject);
            }
        }


        /// <summary>
        /// Triggers animation to play in AnimationPlayer component
        /// </summary>
        /// <param name="callback">AnimationPlayer.OnPlayEnd event callback</param>
        public void PlayAnimation(PlayerType playerType, Action<AnimationPlayer> callback = null) {

            AnimationPlayer player = GetAnimationPlayerByType(playerType);
            if (player == null) { return; }

            // Each call with a callback adds another subscription, so passing the same delegate
            // twice makes it run twice per play end; only DisablePlayer with that delegate removes
            // one.
            if (callback != null) {
                player.OnPlayEnd += callback;
            }

            player.Play();
        }

        /// <summary>
        /// Stops animation that is currently playing
        /// </summary>
        /// <param name="playerType">Which player should be stopped</param>
        public void StopAnimation(PlayerType playerType) {
            AnimationPlayer player = GetAnimationPlayerByType(playerType);
            if (player == null) { return; }

            player.Stop();
        }

        /// <summary>
        /// Disables SWF animation player
        /// </summary>
        /// <param name="playerType">Which player should be disabled</param>
        /// <param name="callback">OnPlayEnd callback that should be removed</param>
        /// <param name="justStop">Flag that indicates should player be only stopeed or also disabled</param>
        public void DisablePlayer(PlayerType playerType, Action<AnimationPlayer> callback = null, bool justStop = false) {

            AnimationPlayer player = GetAnimationPlayerByType(playerType);
            if (player == null) { return; }

            // Stopping happens whether or not justStop is set; justStop only skips disabling the
            // AnimationPlayer component.
            player.Stop();

            if (!justStop) {
                player.enabled = false;
            }

            // Pass the same delegate given to PlayAnimation, otherwise the handler stays
            // subscribed.
            if (callback != null) {
                player.OnPlayEnd -= callback;
            }

            MeshRendererToCanvasRenderer meshToCanvas = GetMeshToCanvasByType(playerType);
            if (meshToCanvas == null) { return; }

            // The renderer is hidden even when justStop is true, so the player needs
            // SetAnimationData again to be seen.
            meshToCanvas.enabled = false;
        }
    }
}
