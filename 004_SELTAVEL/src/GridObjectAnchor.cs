using UnityEngine;

namespace SELTAVEL
{
    public class GridObjectAnchor : MonoBehaviour
    {
        public void Do_SetAnchor(GridArea gridArea)
        {
            Do_SetAnchor(gridArea.areaSize, gridArea.gridRotation);
        }

        public void Do_SetAnchor(Vector2Int areaSize, int rotation)
        {
            do_SaveIfEditing();
            transform.localPosition = new Vector3(areaSize.x * GridManager.tileSize * 0.5f, transform.localPosition.y, areaSize.y * GridManager.tileSize * 0.5f);
            transform.localEulerAngles = new Vector3(0, rotation * 90f, 0);
        }

        void do_SaveIfEditing()
        {
#if UNITY_EDITOR
            var gridObject = GetComponentInParent<GridObject>();
            if (gridObject != null)
            {
                var savableGridObject = AddressableInstaller.Get_Asset(UnityEditor.AssetDatabase.GetAssetPath(gridObject));
                if (savableGridObject != null)
                {
                    UnityEditor.EditorUtility.SetDirty(savableGridObject.Object);
                }
            }
#endif
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.matrix = transform.parent.localToWorldMatrix;
            Gizmos.DrawWireCube(new Vector3(transform.localPosition.x, 0.01f, transform.localPosition.z), new Vector3(Mathf.Abs(transform.localPosition.x * 2), 0.02f, Mathf.Abs(transform.localPosition.z * 2)));
        }
    }
}
