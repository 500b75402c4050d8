/*
 * Spine attachment kinds with lowercase names, numbered 0 to 3.
 */
namespace Spine
{
    public enum AttachmentType
    {
        region, boundingbox, mesh, skinnedmesh
    }
}
