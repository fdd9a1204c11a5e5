namespace ZallaRa.Models
{
    public class TaskModel
    {
    }

    public class TaskTypeModel
    {
        public int Task_Type_Requires_Cost_Code { get; set; }
    }

    public class TaskCategoryModel
    {
        public string Task_Category_Name { get; set; }
        public string ImageURI { get; set; }
    }
}
