// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

public enum MasterTargetType : int
{
  PlayerSelf = 0,
  RivalSide = 1,
};


}
