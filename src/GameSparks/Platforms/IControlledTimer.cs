/*
 * Extends IGameSparksTimer with an Update method that takes an explicit tick count.
 */
namespace GameSparks.Platforms {
    using GameSparks.Core;

    public interface IControlledTimer : IGameSparksTimer
    {
        void Update(long ticks);
    }
}
