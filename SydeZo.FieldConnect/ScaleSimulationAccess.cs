/*
 * Simulates a scale with random readings: InitializeScale only stores the name, and each
 * ReadScaleData call builds a new ScaleData with a random weight and a random VorgangsNummer.
 */
using System;
using SydeZo.FieldConnect.Model;

namespace SydeZo.FieldConnect
{
    public class ScaleSimulationAccess
    {
        private string _name;
        public int EquipmentId { get; set; }

        private Random random = new Random();

        public bool InitializeScale(string name)
        {
            _name = name;
            return true;
        }

        public ScaleData ReadScaleData(int typeId)
        {
            var scaleData = new ScaleData();
            // Type ids below 3, including negatives, give weights from 28000 to 31999, and all
            // others give 3000 to 3999, because Random.Next excludes its upper bound.
            if (typeId < 3)
                scaleData.CurrentWeight = random.Next(28000, 32000);
            else
                scaleData.CurrentWeight = random.Next(3000, 4000);
            scaleData.VorgangsNummer = random.Next(15000, 20000);
            return scaleData;
        }
    }
}
