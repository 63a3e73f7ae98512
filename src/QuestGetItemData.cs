/// <summary>
/// Serializable drop record whose constructor creates an empty incentive, so incentive is non-null
/// on a new instance.
/// </summary>
[System.Serializable]
public class QuestGetItemData
{
    public Param_m_incentive incentive;
    public CommonDefine.Object_Type_Data type;
    public int id;
    public bool isquest;
    public QuestGetItemData() {
        incentive = new Param_m_incentive();
    }
};
