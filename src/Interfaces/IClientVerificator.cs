/*
 * Decides whether the running client version may run under a maximum version.
 */
using JetBrains.Annotations;

namespace GARTARO.C1.IdentityManagement.Interfaces;

public interface IClientVerificator
{
    bool ValidateIfCurrentVersionCanRun([CanBeNull] Version argMaxVersion, bool acceptEmptyVersion = true);
}
