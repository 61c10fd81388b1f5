using SolriVio.Base;

namespace SolriVio.Client.Config
{
    /// <summary>
    /// 神力光效模型
    /// </summary>
	[ConfigClass("DivinityEffectModels", typeof(DivinityEffectModel[]))]
	public class DivinityEffectModel
	{
        /// <summary>
        /// 模型名
        /// </summary>
		public string Model { get; private set; }

        /// <summary>
        /// 动画名
        /// </summary>
		public string AnimName { get; private set; }

        /// <summary>
        /// 动画帧数
        /// </summary>
		public float Frame { get; private set; }

        /// <summary>
        /// 模型x坐标
        /// </summary>
		public int PositionX { get; private set; }

        /// <summary>
        /// 模型y坐标
        /// </summary>
		public int PositionY { get; private set; }

        /// <summary>
        /// 模型z坐标
        /// </summary>
		public int PositionZ { get; private set; }

        /// <summary>
        /// 模型x轴旋转
        /// </summary>
		public int RotationX { get; private set; }

        /// <summary>
        /// 模型y轴旋转
        /// </summary>
		public int RotationY { get; private set; }

        /// <summary>
        /// 模型缩放
        /// </summary>
		public int Scale { get; private set; }

        /// <summary>
        /// 节点0
        /// </summary>
		public DivinityEffectNode Node0 { get; private set; }

        /// <summary>
        /// 节点1
        /// </summary>
		public DivinityEffectNode Node1 { get; private set; }

        /// <summary>
        /// 节点2
        /// </summary>
		public DivinityEffectNode Node2 { get; private set; }

        /// <summary>
        /// 节点3
        /// </summary>
		public DivinityEffectNode Node3 { get; private set; }

        /// <summary>
        /// 节点4
        /// </summary>
		public DivinityEffectNode Node4 { get; private set; }

        /// <summary>
        /// 节点5
        /// </summary>
		public DivinityEffectNode Node5 { get; private set; }

        /// <summary>
        /// 节点6
        /// </summary>
		public DivinityEffectNode Node6 { get; private set; }

        /// <summary>
        /// 节点7
        /// </summary>
		public DivinityEffectNode Node7 { get; private set; }

        /// <summary>
        /// 节点8
        /// </summary>
		public DivinityEffectNode Node8 { get; private set; }

        /// <summary>
        /// 节点9
        /// </summary>
		public DivinityEffectNode Node9 { get; private set; }
	}

    /// <summary>
    /// 神力光效模型挂接点
    /// </summary>
	public class DivinityEffectNode
	{
        /// <summary>
        /// 挂接骨骼名
        /// </summary>
		public string Bone { get; private set; }

        /// <summary>
        /// 骨骼x轴偏移
        /// </summary>
		public float OffsetX { get; private set; }

        /// <summary>
        /// 骨骼y轴偏移
        /// </summary>
		public float OffsetY { get; private set; }

        /// <summary>
        /// 骨骼z轴偏移
        /// </summary>
		public float OffsetZ { get; private set; }
	}
}
