using ControllerDAL;
using ControllerLib.Business.Convert;
using ControllerLib.Business.Model.CommonEnum;
using FormSystem.dbHelper;
using RedisService.Redis;

namespace ControllerLib.Business.Model
{
    /// <summary>
    /// 总重量复检设置状态
    /// </summary>
    public enum TotalWeightEnum
    {
        //表示默认
        defualt = 0,
        //表示需要总重复检
        DownLoad = 1,
        //表示完成
        Complete = 2
    }
}
