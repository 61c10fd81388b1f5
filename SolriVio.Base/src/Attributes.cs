/*
 * Declares six marker attributes that hold no data and take no arguments, so applying one only
 * tags a member. None declares an AttributeUsage, so the C# defaults apply: each may go on any
 * kind of target, at most once per target, and is inherited by derived classes and overriding
 * members.
 */
using System;

namespace SolriVio.Base
{
    //定义初始化函数
    //仅在OD端被调用一次
    public class DefaultInitAttribute : Attribute
    {
        public DefaultInitAttribute()
        {

        }
    }
    //定义Dispose函数
    //在碰撞对象上调用表示该对象释放资源，不可再使用
    public class PartialDisposeAttribute : Attribute
    {
        public PartialDisposeAttribute()
        {

        }
    }
    //定义Refresh函数
    //在OD端/客户端的对象上调用表示从DataCollection中同期数据
    public class PartialRefreshAttribute : Attribute
    {
        public PartialRefreshAttribute()
        {

        }
    }
    //定义RegisterEvent函数
    //在OD端的对象上调用表示对碰撞对象注册事件
    public class PartialRegisterEventAttribute : Attribute
    {
        public PartialRegisterEventAttribute()
        {

        }
    }
    //定义ForwardTime函数
    //在碰撞对象上调用表示对碰撞对象进行时间计数
    public class PartialForwardTimeAttribute : Attribute
    {
        public PartialForwardTimeAttribute()
        {

        }
    }
    //定义PostLoginSuccess函数
    //在登录成功后调用
    public class PostLoginSuccessAttribute : Attribute
    {
        public PostLoginSuccessAttribute()
        {

        }
    }
}
