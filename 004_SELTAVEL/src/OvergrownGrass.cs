/*
 * A grid object for one grass patch that reports both single and double presses to the callback
 * given in Do_SetGrass.
 */
using MHUtils;
using System;
using UnityEngine;

namespace SELTAVEL
{
    public class OvergrownGrass : GridObject, IDestructable
    {
        [Header("OvergrownGrass")]
        [SerializeField]
        private Transform patchTransform;

        private Action<OvergrownGrass> onClicked;

        public void Do_SetGrass(Action<OvergrownGrass> onClicked)
        {
            this.onClicked = onClicked;

            Vector3 rotation = new Vector3();
            // Range with integer bounds excludes 4, so the patch is turned 0, 90, 180 or 270
            // degrees.
            rotation.y = UnityEngine.Random.Range(0, 4) * 90f;
            patchTransform.localEulerAngles = rotation;
        }

        public void Do_SelfDestruct()
        {
            Destroy(gameObject);
        }

        protected override void on_ObjectPressed()
        {
            onClicked?.Invoke(this);
        }

        protected override void on_DoublePressed()
        {
            onClicked?.Invoke(this);
        }
    }
}
