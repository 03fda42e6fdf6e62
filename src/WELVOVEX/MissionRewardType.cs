// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

public enum MissionRewardType : int
{
  POINT = 0,
  ITEM = 1,
};


}
