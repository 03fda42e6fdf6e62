// Master table in the FlatBuffers 1.12 generated form, as src/WELVOVEX/MasterUserIconContainer.cs.

namespace WELVOVEX
{

public enum MasterItemType : int
{
  None = 0,
  Boost = 1,
  SlowDown = 2,
  SlowDown1st = 3,
  Shield = 4,
};


}
