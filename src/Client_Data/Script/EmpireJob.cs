/// <summary>
/// 帝国职位，与XCPlayerManager.cJob*一致
/// </summary>
public enum EmpireJob
{
    Member = XCPlayerManager.cJobMember,
    Elder = XCPlayerManager.cJobElder,
    Praetor = XCPlayerManager.cJobPraetor,
    Caesar = XCPlayerManager.cJobCaesar,
    Goddess = XCPlayerManager.cJobGoddess,
}
