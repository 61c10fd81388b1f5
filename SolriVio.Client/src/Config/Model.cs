/*
 * Config row per model; combat actor construction matches Name against a role's string form and
 * copies its radius, attack range bounds and dodge offsets.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
    [ConfigClass("Models", typeof(Model[]))]
    public class Model
    {
        public string Name { get; set; }
        public float Radius { get; set; }
        public float MaxAttackRange { get; set; }
        public float MinAttackRange{ get; set; }
        public float DodgeOffsetX { get; set; }
        public float DodgeOffsetY { get; set; }
    }
}
