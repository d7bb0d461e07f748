using System;
using SydeZo.FieldConnect.Model;

namespace SydeZo.FieldConnect
{
    public class ScaleSimulationAccess
    {
        private string _name;
        public int EquipmentId { get; set; }

        private Random random = new Random();

        /// <summary>
        /// Always returns true; the name is only stored.
        /// </summary>
        public bool InitializeScale(string Name)
        {
            _name = Name;
            return true;
        }

        public ScaleData ReadScaleData(int typeId)
        {
            var list = new ScaleData();
            // Type ids below 3, including zero and negatives, get 28000 to 31999, since
            // Random.Next excludes its upper bound.
            if (typeId < 3)
                list.CurrentWeight = random.Next(28000, 32000);
            else
                list.CurrentWeight = random.Next(3000, 4000);
            list.VorgangsNummer = random.Next(15000, 20000);
            return list;
        }
    }
}
