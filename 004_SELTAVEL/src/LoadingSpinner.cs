/*
 * Turns the image 100 degrees per second while its fill sweeps from 0 to 1 and back every two
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    [SelectionBase]
    public class LoadingSpinner : MonoBehaviour
    {
        [SerializeField] private Image image;                        

        private void Update()
        {
            image.rectTransform.Rotate(Vector3.forward * (100 * Time.deltaTime));
            image.fillAmount = Mathf.PingPong(Time.time, 1.0f);
        }
    }
}
