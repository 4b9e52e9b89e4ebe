/// <summary>
/// Holds global tuning values as static fields: arena length, AI revive chance, countdown lengths
/// and the car model count.
/// </summary>
public static class GameConfig
{
    //玩家头顶显示的杀人数开启等级
    public static int arenaActiveLevel = 110;


    public static int arenaTime = 60; // 竞技场时长(秒)
    public static float aiRevive = 0.5f; //AI重生几率(0.3-0.8)
    public static int readyingTime = 3; // 倒计时时间(秒)
    public static int revivingTime = 4; //复活倒计时时间（秒）

    public static int carModelCount = 12; // 车辆模型总数量
}
