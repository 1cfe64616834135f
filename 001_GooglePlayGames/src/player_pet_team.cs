/*
 * Models a team of six pet slots for an account, keyed by id with account_id as sub key.
 * GetPetIDList and Members both snapshot the six pet*_id fields on first use and cache the result,
 * so later changes to those fields are not seen by either.
 */
using Cyterix;
using static Cyterix.TableService;

public class player_pet_team : Table
{
    public class row : TableRow
    {
        /// <summary>
        /// Account id of self.
        /// </summary>
        public int account_id;

        /// <summary>
        /// Starts at EmptyIndex until a value is assigned.
        /// </summary>
        public int id = EmptyIndex;

        public int team_id;

        public int pet1_id;

        public int pet2_id;

        public int pet3_id;

        public int pet4_id;

        public int pet5_id;

        public int pet6_id;

        private int[] mPetIDList;

        private CyterixSTL.Dictionary<int, PetData> mMembers;

        /// <summary>
        /// Array order follows the field order, pet1_id at index 0 through pet6_id at index 5.
        /// </summary>
        public int[] GetPetIDList()
        {
            if (this.mPetIDList == null)
            {
                this.mPetIDList = new int[]
                {
                    this.pet1_id,
                    this.pet2_id,
                    this.pet3_id,
                    this.pet4_id,
                    this.pet5_id,
                    this.pet6_id
                };
            }
            return this.mPetIDList;
        }

        public override object GetKey()
        {
            return this.id;
        }

        public override object GetSubKey()
        {
            return this.account_id;
        }

        /// <summary>
        /// Keys are slot numbers 1 to 6, each mapped to PlayerPetService.GetPetData for that slot's
        /// pet id; all six slots are added whatever their ids.
        /// </summary>
        public CyterixSTL.Dictionary<int, PetData> Members
        {
            get
            {
                if (this.mMembers == null)
                {
                    this.mMembers = new CyterixSTL.Dictionary<int, PetData>();
                    this.mMembers.Add(1, InstanceService<PlayerPetService>.Instance.GetPetData(this.pet1_id), -1);
                    this.mMembers.Add(2, InstanceService<PlayerPetService>.Instance.GetPetData(this.pet2_id), -1);
                    this.mMembers.Add(3, InstanceService<PlayerPetService>.Instance.GetPetData(this.pet3_id), -1);
                    this.mMembers.Add(4, InstanceService<PlayerPetService>.Instance.GetPetData(this.pet4_id), -1);
                    this.mMembers.Add(5, InstanceService<PlayerPetService>.Instance.GetPetData(this.pet5_id), -1);
                    this.mMembers.Add(6, InstanceService<PlayerPetService>.Instance.GetPetData(this.pet6_id), -1);
                }
                return this.mMembers;
            }
        }
    }

    public player_pet_team()
    {
    }

    public override TableRow CreateTableRow()
    {
        return new row();
    }
}
