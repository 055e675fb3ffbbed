/*
 * Building window for a paddock. After the shared building setup, it shows the paddock's maximum
 * horse count and the number of horses it currently holds.
 */
using UnityEngine;
using TMPro;
using MHUtils;

namespace SELTAVEL
{
    public class Window_Paddock : Window_Building
    {
        [UnityEngine.Header("Paddock")]
        [UnityEngine.SerializeField]
        private TextMeshProUGUI maxCapacityText = default;
        [UnityEngine.SerializeField]
        private TextMeshProUGUI occupiedText = default;



        private Instance_Paddock paddock;



        public void Do_SetWindow(Instance_Paddock paddock)
        {
            base.Do_SetWindow(paddock);

            this.paddock = paddock;

            maxCapacityText.text = paddock.Get_MaxHorseCount().ToString();
            occupiedText.text = paddock.Get_HorseCount().ToString();
        }
    }
}
