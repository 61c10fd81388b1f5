/*
 * Holds a player's slave-view data plus an optional owner record. Refresh updates the player's own
 * fields, and RefreshOwner sets the owner type and fills the owner record, creating it on first
 * use; the two can be called in either order, and neither touches the other's fields.
 */
namespace SolriVio.Base
{
    public class SlaveAttribute
    {
        //玩家UID
        public string UID;
        //玩家姓名
        public string Name;
        //玩家等级
        public int Level;
        //战力
        public int Force;
        //脸谱
        public uint Surface;
        //主人类型
        public SlaveOwnerType OwnerType;
        //主人的属性
        public SlaveOwnerAttribute OwnerAttribute;

        public SlaveAttribute()
        {

        }

        //刷新奴隶（仅刷新部分信息）
        public void Refresh(string uid,string name,int level,int force,uint surface)
        {
            this.UID = uid;
            this.Name = name;
            this.Level = level;
            this.Force = force;
            this.Surface=surface;
        }

        //刷新主人
        public void RefreshOwner(SlaveOwnerType ownerType, string ownerName, int ownerLevel, int ownerForce)
        {
            this.OwnerType = ownerType;
            // The owner record is null until the first RefreshOwner call; later calls reuse and
            // overwrite the same object, and its UID is left as it was.
            if (this.OwnerAttribute == null)
            {
                this.OwnerAttribute = new SlaveOwnerAttribute();
            }
            this.OwnerAttribute.Name = ownerName;
            this.OwnerAttribute.Level = ownerLevel;
            this.OwnerAttribute.Force = ownerForce;
        }
    }
    
    //属于玩家的奴隶主的名字和等级
    public class SlaveOwnerAttribute
    {
        //玩家UID
        public string UID;
        //玩家姓名
        public string Name;
        //玩家等级
        public int Level;
        //战力
        public int Force;

        public SlaveOwnerAttribute()
        {

        }

        //刷新UID
        public void Refresh(string uid)
        {
            // Sets only the UID; name, level and force come from the other overload, so either
            // part can change without resetting the other.
            this.UID = uid;
        }

        //刷新其他属性
        public void Refresh(string name, int level, int force)
        {
            this.Name = name;
            this.Level = level;
            this.Force = force;
        }
    }
}
