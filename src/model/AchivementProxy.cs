/*
 * Tracks model builds and collected bricks, and sends an "achivement" notification when a counter
 * reaches one of its thresholds. SetModelBuild updates three counters for each built model: per
 * model id, distinct ids per SKU, and builds per category. AddBricksCollected keeps a running
 * brick total. GetState writes these counters to an XML element, and SetState reads them back.
 * SetState adds to the existing dictionaries, so a key already present makes Dictionary.Add throw;
 * ResetState empties them first.
 */
using System.Collections.Generic;

using PureMVC.Patterns;
using model.vo;
using System.Xml.Linq;
using model.vo.legomodel;

namespace model
{
    using achivements = List<int>;

    public class AchivementProxy : Proxy
    {
        public new const string NAME = "AchivementProxy";

        /// <summary>
        /// Category thresholds are matched by equality as the count rises by one per build, so each
        /// one fires once per category.
        /// </summary>
        private achivements modelCategoryBuildCountAchivements = new achivements { 5, 10, 20 };
        private Dictionary<ModelEnum.CATEGORY, int> modelCategoryBuildCount = new Dictionary<ModelEnum.CATEGORY, int>();

        /// <summary>
        /// Only ids in the list below get this notification, and only on the build where their
        /// count is exactly this value.
        /// </summary>
        private int modelBuildCountAchivement = 5;
        private List<string> modelBuildCountModels = new List<string>{
            "Flowerbed",
            "IceCreamStand",
            "MailBox",
            "TrashCan",
            "CampFire",
            "Barbecue"
        };
        private Dictionary<string, int> modelBuildCount = new Dictionary<string, int>();

        /// <summary>
        /// Maps each SKU to the distinct model ids built from it, in the order they were first
        /// built.
        /// </summary>
        private Dictionary<string, List<string>> modelSkuList = new Dictionary<string, List<string>>();

        private List<int> totalBricksCollectedAchivements = new List<int> { 100, 500, 1000 };
        private int totalBricksCollected = 0;

        public AchivementProxy() : base(NAME)
        {
        }

        public void SetModelBuild(ModelGameData data)
        {
            // models 
            if (!modelBuildCount.ContainsKey(data.id))
                modelBuildCount.Add(data.id, 0);

            // Every id is counted, not just the listed ones, so GetState saves all of them.
            ++modelBuildCount[data.id];

            if (modelBuildCountModels.Contains(data.id))
                if (modelBuildCount[data.id] == modelBuildCountAchivement)
                    SendNotification("achivement", new AchivementVO(AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_BUILD) { id = data.id, count = modelBuildCountAchivement });

            // sku
            if (!modelSkuList.ContainsKey(data.sku))
                modelSkuList.Add(data.sku, new List<string>());

            // A rebuilt id is skipped, so the count of 3 below is reached once, on the third
            // distinct id.
            if (!modelSkuList[data.sku].Contains(data.id))
            {
                modelSkuList[data.sku].Add(data.id);

                if (modelSkuList[data.sku].Count == 3)
                    SendNotification("achivement", new AchivementVO(AchivementEnum.ACHIVEMENT_CATEGORY.MODEL_SKU_BUILD) { id = data.sku });
            }

            // categories
            if (!modelCategoryBuildCount.ContainsKey(data.category))
                modelCategoryBuildCount.Add(data.category, 0);

            ++modelCategoryBuildCount[data.category];

            // For example, a category going from 9 to 10 builds matches threshold 10 and sends
            // count 10.
            foreach (int threshold in modelCategoryBuildCountAchivements)
                if (modelCategoryBuildCount[data.category] == threshold)
                    SendNotification("achivement", new AchivementVO(AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_CATEGORY_BUILD) { id = data.id, modelCategory = data.category, count = threshold });
        }

        public void AddBricksCollected(int amount)
        {
            // Runs before the total is updated, so one call can cross several thresholds. With a
            // total of 90 and an amount of 450, both 100 and 500 fire, since each lies in the
            // range 91 to 540, while 1000 does not.
            foreach (int threshold in totalBricksCollectedAchivements)
                if (totalBricksCollected < threshold && threshold <= (totalBricksCollected + amount))
                    SendNotification("achivement", new AchivementVO(AchivementEnum.ACHIVEMENT_CATEGORY.BRICKS_COLLECTED){ count = threshold });

            totalBricksCollected += amount;
        }

        public XElement GetState()
        {
            XElement 
                state = new XElement("achivements");

            // The brick total is stored as an attribute, and each counter map becomes its own
            // child list.
            state.Add(new XAttribute("bricks", totalBricksCollected));

            XElement
                categories = new XElement("categories");
            state.Add(categories);

            foreach (KeyValuePair<ModelEnum.CATEGORY, int> kvp in modelCategoryBuildCount)
                categories.Add(new XElement("category",
                    new XAttribute("name", kvp.Key),
                    new XAttribute("count", kvp.Value.ToString())
                ));

            XElement
                models = new XElement("models");
            state.Add(models);

            foreach (KeyValuePair<string, int> kvp in modelBuildCount)
                models.Add(new XElement("model",
                    new XAttribute("id", kvp.Key),
                    new XAttribute("count", kvp.Value.ToString())
                ));

            XElement
                skus = new XElement("skus");
            state.Add(skus);

            foreach (KeyValuePair<string, List<string>> kvp in modelSkuList)
                skus.Add(new XElement("sku",
                    new XAttribute("sku", kvp.Key),
                    new XAttribute("ids", CommaSeparator.Separate(kvp.Value))
                ));

            return state;
        }

        /// <summary>
        /// Replaces the dictionaries with empty ones, which SetState needs before it adds entries.
        /// </summary>
        public void ResetState()
        {
            modelCategoryBuildCount = new Dictionary<ModelEnum.CATEGORY, int>();
            modelBuildCount = new Dictionary<string, int>();
            modelSkuList = new Dictionary<string, List<string>>();
            totalBricksCollected = 0;
        }

        public void SetState(XElement state)
        {
            // A missing bricks attribute restores a total of 0, and the total is overwritten
            // rather than added to.
            totalBricksCollected = int.Parse(state.AttributeValueOrDefault("bricks", "0"));

            // set categories completed
            IEnumerable<XElement>
                categories = state.Descendants("category");

            // Descendants searches the whole subtree, so a repeated category name makes Add throw.
            foreach (XElement xCategory in categories)
                modelCategoryBuildCount.Add(ModelEnum.ParseCategory(xCategory.AttributeValueOrDefault("name")), int.Parse(xCategory.AttributeValueOrDefault("count", "0")));

            // set models completed
            IEnumerable<XElement>
                models = state.Descendants("model");

            foreach (XElement xModel in models)
                modelBuildCount.Add(xModel.AttributeValueOrDefault("id"), int.Parse(xModel.AttributeValueOrDefault("count", "0")));

            // set skus completed
            IEnumerable<XElement>
                skus = state.Descendants("sku");

            // Rebuilds each SKU's id list from the comma-joined string written by GetState.
            foreach (XElement xSku in skus)
                modelSkuList.Add(xSku.AttributeValueOrDefault("sku"), CommaSeparator.AsStringList(xSku.AttributeValueOrDefault("ids")));
        }
    }
}
