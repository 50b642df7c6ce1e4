/*
 * Holds user settings under snake_case property names: segmentation, test group, test flags and
 * population id. The nested enums name some of the integer values these fields can hold:
 * populations 0 and 1, and 1 as Yes for each test flag.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
    public class UserSettingsData
    {
		public string segmentation { get; set; }
        public string ab_group { get; set; }

        public int ab_group_id { get; set; }

        public int is_test_active { get; set; }

        public int is_test_user { get; set; }

        public int population_id { get; set; }

        public enum Populations
        {
            PopulationAUsers = 0,
            PopulationWithIndent = 1
        }

        public enum TestUser
        {
            Yes = 1
        }

        public enum TestActive
        {
            Yes = 1
        }
    }
}
