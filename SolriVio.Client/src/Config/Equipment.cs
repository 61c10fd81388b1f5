/*
 * Holds one row of equipment configuration: integer fields plus a model string. The ConfigClass
 * attribute ties the type to the name "Equipments" and to an Equipment array.
 */
namespace SolriVio.Client.Config
{
    [SolriVio.Base.ConfigClass("Equipments", typeof(Equipment[]))]
    public class Equipment
    {
        public int ID
        {
            get;
            set;
        }

        public int Type
        {
            get;
            set;
        }

        public int RoleRequire
        {
            get;
            set;
        }

        public int TemplateID
        {
            get;
            set;
        }

        public int QualityLv
        {
            get;
            set;
        }

        public string Model
        {
            get;
            set;
        }
    }
}
