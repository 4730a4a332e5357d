/*
 * Builds once per run a deterministic list of per-level red-packet amounts seeded by the player's
 * FigureId, and looks up one level's amount from it. GetRedInt fills the static list_data with
 * fixed values and batches from GetData, which appends the array GetRedFloat returns. GetRedFloat
 * splits a total into random parts clamped to a range, then redistributes the overflow so each
 * batch sums exactly to its total. Near the current red-packet cap GetRedInt returns 0 or 1
 * instead of the list value.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using System;


public static class DataSys
{

    //随机采样获取数据
    private static System.Random random;

    public static int[] redData;

    public static List<int> list_data;

    /// <summary>
    /// 根据关键信息得到生成的数据
    /// </summary>
    /// <param name="allmoney">总的钱</param>
    /// <param name="alllevel">拆分成几份</param>
    /// <param name="min">最小数目取随</param>
    /// <param name="max">机数</param>
    /// <param name="per">最大数目取机数的概率</param>
    /// <param name="min1">最小数目</param>
    /// <param name="max1">最大数目</param>
    /// <param name="per1">最大数目的概率</param>
    /// <param name="HavMaxRedPag">是否需要最大红包</param>
    /// <param name="x">random随机</param>
    /// <returns></returns>
    public static int[] GetRedFloat(int allmoney, int alllevel, int min, int max, float per, int min1, int max1,
        float per1, bool HavMaxRedPag = false, int x = 0)
    {
        // With the default x of 0 every call reseeds identically, so a given FigureId always
        // yields the same split.
        random = new System.Random(Data.Instance.FigureId + x);

        int allmoney_Copy = allmoney;
        int[] redData = new int[alllevel];
        //剩余红包
        int remaining = 0;

        for (var i = 1; i < alllevel; i++)
        {
            int a, b = allmoney;
            // per is compared against 0..9, so a per of 10 always takes this branch, as every
            // GetData call in GetRedInt does.
            if (random.Next(0, 10) < per)
            {
                do
                {
                    // Leaves enough for each remaining slot to get min. Example: 864 over 28 parts
                    // with min 5 at i=1 gives maxRich=(864-135)/27=27, so a falls in 5..26.
                    int maxRich = (allmoney - (alllevel - i) * min) / (alllevel - i);
                    a = random.Next(Mathf.Max(0, maxRich - min)) + min;
                    b = allmoney - a;
                } while (a > max && i < alllevel - 2);

                redData[i - 1] = Mathf.Min(max, a);
                if (a > max)
                {
                    remaining += a - max;
                }
            }
            else
            {
                do
                {
                    int maxRich = (allmoney - (alllevel - i) * min1) / (alllevel - i);
                    a = random.Next(Mathf.Max(0, maxRich - min1)) + min1;
                    b = allmoney - a;
                } while (a > max1 && i < alllevel - 2);

                redData[i - 1] = Mathf.Min(max1, a);
                if (a > max1)
                {
                    remaining += a - max1;
                }
            }

            allmoney = b;
        }


        // The last slot takes whatever is left, clamped to max, with the overflow also counted in
        // remaining.
        redData[alllevel - 1] = Mathf.Min(max, allmoney);
        if (allmoney > max)
        {
            remaining += allmoney - max;
        }

        int _money = 0;
        for (int i = 0; i < redData.Length; i++)
        {
            _money += redData[i];
        }

        if (HavMaxRedPag)
        {
            for (int i = 0; i < redData.Length; i++)
            {
                // Every 30th slot (indices 29, 59, ...) gets an equal share of the shortfall;
                // without HavMaxRedPag the overflow is handed back one unit per slot, round-robin.
                if (i % 30 == 29)
                {
                    redData[i] += (allmoney_Copy - _money) / (alllevel / 30);
                }
            }
        }
        else
        {
            for (var i = 0; i < remaining; i++)
            {
                redData[i % alllevel] += 1;
            }
        }

        _money = 0;
        for (int i = 0; i < redData.Length; i++)
        {
            _money += redData[i];
        }

        // The last slot absorbs any rounding difference, so the array always sums to the original
        // allmoney.
        redData[alllevel - 1] += allmoney_Copy - _money;
        return redData;
    }



    /// <summary>
    /// 画红包的方法
    /// 每30关出一个4元以上的红包
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public static int GetRedInt(int level)
    {
        random = new System.Random(Data.Instance.FigureId);

        // Built once per process: 888, then 28 parts of 864, then 60, then batches of 170, 800,
        // 2000, 5000 and 10000 parts, 18000 entries in all. Level is 1-based, so level 1 reads 888
        // and level 30 reads 60.
        if(list_data == null){
            list_data = new List<int>();
            int _level = 888;
            list_data.Add(_level);

            GetData(864,28,list_data,5,50,10,0,0,0);

            list_data.Add(60);
            GetData(3000,170,list_data,5,30,10,0,0,0,true);

            GetData(4000,800,list_data,1,6,10,0,0,0,true);
            
            GetData(9000,2000,list_data,1,5,10,0,0,0,true);
            
            GetData(28000,5000,list_data,1,5,10,0,0,0,true);

            GetData(44000,10000,list_data,1,5,10,0,0,0,true);
        }
            

        var redurType = MonoSingleton<Data>.Instance.RedGlod;
  
        // Within reach of the current level's cap this returns 1, and 0 once the cap is reached,
        // e.g. level 1 with 95 returns 1 and with 99.99 returns 0; level 4 is matched exactly
        // here.
        if (MonoSingleton<Data>.Instance.Redpaglevel == 1 && redurType >= 90f)
        {
            if (redurType >= 99.99f)
            {
             return 0;   
            }
            else
            {
                return 1;
            }
        }

        if (MonoSingleton<Data>.Instance.Redpaglevel == 2 && redurType >= 190f)
        {
                if (redurType >= 199.99f)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        if (MonoSingleton<Data>.Instance.Redpaglevel == 3 && redurType >= 490f)
        {
               if (redurType >= 499.99f)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        if (MonoSingleton<Data>.Instance.Redpaglevel == 4 && redurType >= 950f)
        {
               if (redurType >= 999.99f)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        // level must lie in 1..list_data.Count.
        return list_data[level -1];
    }
   

    /// <summary>
    /// Appends alllevel values summing to allmoney, always with x 0 and therefore the same seed.
    /// </summary>
    public static void GetData(int allmoney,int alllevel,List<int> list,int min,int max,int per,int min1,int max1,int per1,bool HavMaxRedPag = false)
    {

        int[] arrdata = new int[alllevel];
        arrdata = GetRedFloat(allmoney,alllevel,min,max,per,min1,max1,per1,HavMaxRedPag,0);

        for (int i = 0; i < arrdata.Length; i++)
        {
            list.Add(arrdata[i]);
        }

        
    }

    /// <summary>
    /// Appends remaining entries of 1 to list.
    /// </summary>
    public static void GetFloatOne(int remaining,List<int> list){
        for (var i = 0; i < remaining; i++)
        {
            list.Add(1);
        }
    }

}
