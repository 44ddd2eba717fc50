/// <summary>
/// A bird's life in order: spawned on the ground, waiting in the front slot of the platform, in
/// the slingshot, launched and flying, dead. Every state before Launched means the bird was never
/// shot.
/// </summary>
public enum BirdFlightState {
    OnGround,
    OnPlatform,
    InSlingshot,
    Launched,
    InFlight,
    Dead,
}
