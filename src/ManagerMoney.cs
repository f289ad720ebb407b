/*
 * Holds the coin count in memory with a cap, and writes each change into the user data and saves
 * it.
 */
using UnityEngine;
using UnityEngine.Analytics;

public static class ManagerMoney
{
    public static int Money {get;set;}
    public static int MaximumMoney {get;set;}

    public static void substract(int amount)
    {
        if (amount == 0)
            return;
        if (Money == MaximumMoney)
            return;

        // Floors at zero: taking 5 from 3 leaves 0.
        Money = Mathf.Max(Money - amount, 0);
        updateData();
    }

    public static void Add(int amount)
    {
        if (amount == 0)
            return;

        // Caps at the maximum: 95 plus 10 gives 99 when the maximum is 99.
        Money = Mathf.Min(Money + amount, MaximumMoney);
        updateData();
    }

    static void updateData()
    {
        ManagerUser.UserInfo.Money = Money;
        ManagerUser.DataSave();
    }

    public static bool canPay(int amount)
    {
        return amount <= Money;
    }

    public static int getMoney()
    {
        return Money;
    }

    public static int getMaximumMoney()
    {
        return MaximumMoney;
    }

    public static void buyFreeAd()
    {
        // Changes only the in-memory flag; it is written on the next ManagerUser.DataSave.
        ManagerUser.UserInfo.Advertisment = false;
    }
}
