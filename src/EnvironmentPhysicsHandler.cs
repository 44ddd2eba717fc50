/*
 * Applies environmental forces each fixed step to level bodies: fan wind to whatever a fan's wind
 * vortex has queued, buoyancy and drag to balloons, and drag plus a steering torque to birds in
 * flight. FixedTick is the single entry point. It first syncs the experimental wind toggle with
 * the settings, then handles fans, balloons and birds in that order, clearing each fan's impact
 * queue once its entries are applied. The wind toggle and the bird wind velocity are the only
 * state carried between steps. DrawRope is a static helper that renders balloon ropes.
 */
using UnityEngine;

public sealed class EnvironmentPhysicsHandler
{

    readonly ARTransforms arTransforms;
    readonly LevelContext levelContext;
    readonly PhysicsSettings physicsSettings;
    readonly ExperimentalSettings experimentalSettings;

    /// <summary>
    /// Buoyancy always pushes along world up, whatever the body's orientation.
    /// </summary>
    static readonly Vector3 fluidBuoyancyDirection = Vector3.up;
    Vector3 birdWindVelocity = Vector3.zero;
    /// <summary>
    /// Never reassigned in this class, so balloon drag always works against the balloon's own
    /// velocity and slows it toward rest.
    /// </summary>
    Vector3 balloonWindVelocity = Vector3.zero;
    bool useBirdWindAndDrag;

    /// <summary>
    /// Number of vertices sampled along each balloon rope curve.
    /// </summary>
    const int ROPE_STEPS = 10;


    public EnvironmentPhysicsHandler(ARTransforms arTransforms,
                                     LevelContext levelContext,
                                     PhysicsSettings physicsSettings,
                                     ExperimentalSettings experimentalSettings)
    {
        this.arTransforms = arTransforms;
        this.levelContext = levelContext;
        this.physicsSettings = physicsSettings;
        this.experimentalSettings = experimentalSettings;

        // Runs the toggle once so the windsock visibility and the bird wind match the setting from
        // the first step.
        ToggleUseBirdWindAndDrag(experimentalSettings.useBirdWindAndDrag);
    }


    /// <summary>
    /// Keeps three things in step: the flag FixedTick compares against, the windsock's visibility,
    /// and the wind applied to birds, which is zero while the flag is off.
    /// </summary>
    void ToggleUseBirdWindAndDrag(bool flag)
    {
        useBirdWindAndDrag = flag;
        experimentalSettings.windsock.gameObject.SetActive(flag);
        birdWindVelocity = flag ? experimentalSettings.windVelocity : Vector3.zero;
    }


    // https://en.wikipedia.org/wiki/Buoyancy
    void ApplyBuoyancy(Rigidbody rb, float depth, float invDensity, float fluidDensityMul, float buoyancyMultiplier)
    {
        // Negative depth yields no force, so a body above the reference height gets no lift. For
        // example, fluidDensityMul 1, depth 2, invDensity 0.5, mass 4 and multiplier 1 give 2 × 2
        // = 4 units of upward force.
        var nominalForceMagnitude = fluidDensityMul * Mathf.Max(0f, depth);
        // Mass times inverse density gives the displaced volume.
        var objectVolume = invDensity * rb.mass;
        var force = nominalForceMagnitude * objectVolume * fluidBuoyancyDirection * buoyancyMultiplier;

        rb.AddForce(force);
    }


    /// <summary>
    /// Pulls a body's velocity toward the fluid velocity scaled to level size, using a velocity
    /// change proportional to the square of the relative speed.
    /// </summary>
    void ApplyDrag(Rigidbody rb, Vector3 fluidVelocity, float fluidDragMul, float windMultiplier = 1f)
    {
        // https://en.wikipedia.org/wiki/Drag_equation
        var vs = arTransforms.physicalLevelScaleUp * fluidVelocity - rb.velocity;

        // With fluidDragMul 0.1 and a relative speed of 4, the change is 0.1 × 4 × 4 = 1.6 along
        // the relative velocity. With fluidDragMul 1 it would be 16, which the clamp cuts to 4,
        // matching the fluid velocity in one step.
        var dragForceMagnitude = fluidDragMul * vs.magnitude;
        var dragForce = dragForceMagnitude * vs;
        dragForce = Vector3.ClampMagnitude(dragForce, vs.magnitude); // drag is always <= velocity

        // VelocityChange ignores mass, so light and heavy bodies are brought to the flow at the
        // same rate. A windMultiplier above 1 can overshoot the fluid velocity.
        rb.AddForce(dragForce * windMultiplier, ForceMode.VelocityChange);
    }


    public void FixedTick()
    {
        var dt = Time.fixedDeltaTime;
        var ft = Time.fixedTime;

        // Re-applied only when the setting changes, so the toggle can be flipped at runtime.
        if (experimentalSettings.useBirdWindAndDrag != useBirdWindAndDrag) {
            ToggleUseBirdWindAndDrag(experimentalSettings.useBirdWindAndDrag);
        }

        // Skipping near-zero wind avoids pointing the windsock along a zero vector.
        if (useBirdWindAndDrag && birdWindVelocity.magnitude > Mathf.Epsilon) {
            experimentalSettings.windsock.forward = birdWindVelocity;
            // Length encodes wind strength on a 0 to 100 scale: a speed of 25 gives 0.25, and
            // anything at or above 100 gives full length.
            experimentalSettings.windsock.localScale = new Vector3(1f, 1f,
                                                                   Mathf.InverseLerp(0f, 100f, 
                                                                                     birdWindVelocity.magnitude));
        }

        var fanAirDragMul = physicsSettings.fanAirDragMul;
        var fans = levelContext.fans;
        for (int fansIndex = 0, fansCount = fans.Count; fansIndex < fansCount; fansIndex++) {
            var fan = fans[fansIndex];
            // Inverted once per fan so the per-body distance checks become multiplications.
            var invRange = 1f / fan.range;
            // Half the vortex box collider's x size serves as the vortex radius.
            var invWindVortexExtent = 1f / (fan.windVortexCol.size.x / 2);
            var windVortexLocalOffset = fan.transform.InverseTransformPoint(fan.windVortex.transform.position);
            // The phase is offset by the vortex's local position, and the frequency is divided by
            // fan mass, so fans placed differently pulse out of step. The result swings by
            // ±speedVariationAmplitude around zero.
            var variation = 1f * fan.speedVariationAmplitude * Mathf.Sin(fan.speedVariationFrequency / fan.rb.mass * (ft + windVortexLocalOffset.x + windVortexLocalOffset.y + windVortexLocalOffset.z));
            // Despite its name this is a vector: full wind along the vortex's forward axis.
            var windForceMagnitude = fan.speed * fan.windVortex.transform.forward;
            var outwardsForceMagnitude = fan.outwardsForce;

            if (fan.optionalBlades != null) {
                // Spins the blades by speed degrees about their up axis each fixed step.
                fan.optionalBlades.Rotate(Vector3.up * fan.speed);
            }

            var impactQueue = fan.windVortex.windVortexImpactQueue;
            var impactQueueBuffer = impactQueue.Buffer;
            // Only entries below Size are read; later slots may still hold data from earlier
            // steps.
            for (int i = 0, n = impactQueue.Size; i < n; i++) {
                var rb = impactQueueBuffer[i].rb;
                var centerOffset = impactQueueBuffer[i].centerOffset;
                var maxWindPoints = impactQueueBuffer[i].maxWindPoints;
                var activeWindPoints = impactQueueBuffer[i].activeWindPoints;
                var windMultiplier = impactQueueBuffer[i].windMultiplier;

                // Positions are taken in the vortex's local frame so that distance along the wind
                // axis and distance across it can be measured separately.
                var pLocal = fan.windVortex.transform.InverseTransformPoint(rb.transform.position);
                var pLocalXY = PalazzoAux.xy0(pLocal);
                var dLocalXY = pLocalXY.magnitude;

                var dLocal = Vector3.Magnitude(pLocal - windVortexLocalOffset);
                var forceMultiplier = 0f;
                // Wind falls off linearly to zero at range from the vortex. With range 20 and
                // distance 5 the body gets 0.75 of full wind; past 20 only the variation term
                // remains.
                var localForce = Mathf.Max(0f, 1f - invRange * dLocal) * windForceMagnitude;
                localForce += fan.windVortex.transform.forward * variation;
               
                // apply outwards force
                if (invWindVortexExtent * dLocalXY > 0.2f) {
                    var pCenterLocal = fan.windVortex.transform.InverseTransformPoint(rb.transform.TransformPoint(centerOffset));
                    var pCenterLocalXY = PalazzoAux.xy0(pCenterLocal);
                    var dCenterLocalXY = pCenterLocalXY.magnitude;

                    // Moves the point of application from the queued center offset toward the body
                    // origin as the center nears the vortex rim, so bodies near the edge receive
                    // less torque.
                    forceMultiplier = Mathf.Max(0f, 1f - invWindVortexExtent * dCenterLocalXY);

                    // Pushes away from the axis with a strength that grows linearly, reaching
                    // outwardsForce at the vortex radius.
                    var outwardsForce = fan.windVortex.transform.TransformVector(PalazzoAux.xy0(pLocal)).normalized *
                                        Mathf.Clamp(invWindVortexExtent * dCenterLocalXY, 0f, 1f) *
                                        outwardsForceMagnitude;

                    localForce += outwardsForce;
                }

                // apply force
                localForce *= Mathf.Sqrt(Mathf.Clamp(activeWindPoints, 0, maxWindPoints) * 1f / maxWindPoints) * windMultiplier;
                rb.AddForceAtPosition(localForce, rb.transform.TransformPoint(centerOffset * forceMultiplier), ForceMode.Force);

                // apply drag
                ApplyDrag(rb, localForce, fanAirDragMul, windMultiplier);
            }

            // Resetting after processing means each queued entry is applied in one step only.
            fan.windVortex.windVortexImpactQueue.Clear();
        }


        var balloons = levelContext.balloons;
        var balloonBuoyancyStartHeight = physicsSettings.balloonBuoyancyStartHeight;
        var balloonInvDensity = 1f / physicsSettings.balloonDensity;
        var balloonAirDensityMul = physicsSettings.balloonAirDensityMul;
        var balloonAirDragMul = physicsSettings.balloonAirDragMul;
        for (int balloonIndex = 0, balloonsCount = balloons.Count; balloonIndex < balloonsCount; balloonIndex++) {
            // Buoyancy depth is balloonBuoyancyStartHeight minus the balloon's local height, so
            // lift grows the further the balloon sits below that height and vanishes above it.
            // Density is also scaled by the local scale's magnitude, about 1.73 for unit scale.
            var balloon = balloons[balloonIndex];
            var rb = balloon.rb;    
            var joint = balloon.joint;
            var connectedBody = joint.connectedBody;
            // A tethered balloon takes its phase from its anchor's position.
            var localPosition = connectedBody == null ? balloon.transform.localPosition : connectedBody.transform.localPosition;
            // Unlike the fan variation, this oscillates around 1, scaling buoyancy by 1 ±
            // speedVariationAmplitude.
            var variation = 1f + balloon.speedVariationAmplitude * Mathf.Sin(balloon.speedVariationFrequency / rb.mass * (ft + localPosition.x + localPosition.y + localPosition.z));

            // apply buoyancy
            ApplyBuoyancy(rb, 
                          balloonBuoyancyStartHeight - rb.transform.localPosition.y, 
                          balloonInvDensity, 
                          variation * balloonAirDensityMul * balloon.transform.localScale.magnitude,
                          balloon.buoyancyMultiplier);

            // apply drag
            ApplyDrag(rb, 
                      balloonWindVelocity, 
                      balloonAirDragMul,
                      1f);

            // Only tethered balloons draw a rope.
            if (connectedBody != null) {
                DrawRope(balloon, connectedBody, arTransforms.physicalLevelScaleUp);
            }
        }


        var birdAirDragMul = physicsSettings.birdAirDragMul;
        var birds = levelContext.birds;
        for (int birdsIndex = 0, birdsCount = birds.Count; birdsIndex < birdsCount; birdsIndex++) {
            var bird = birds[birdsIndex];
            // Only birds in flight get drag; a bird in the slingshot is positioned by InputHandler
            // instead.
            if (bird.flightState != BirdFlightState.InFlight) {
                continue;
            }
            ApplyDrag(bird.rb,
                      birdWindVelocity,
                      birdAirDragMul,
                      1f);

            // After an impact the bird keeps its drag but is no longer steered.
            if (bird.hasImpacted) {
                continue;
            }
            
            // Vector3.Angle is unsigned, so the error fed to the controller lies between 0 and 1
            // after division by 180.
            var angle = Vector3.Angle(bird.rb.velocity, bird.transform.forward);
            if (angle > 180f) {
                angle -= 360f;
            }
            
            var forceMultiplier = bird.pidRotation.Tick(angle / 180f, dt);
            // The cross product of forward and velocity direction is the axis that turns the nose
            // toward the flight direction. Its length is the sine of the angle, so the torque
            // fades as the bird aligns.
            var torque = forceMultiplier * Vector3.Cross(bird.transform.forward, bird.rb.velocity.normalized);

            // VelocityChange makes the steering independent of the bird's inertia.
            bird.rb.AddTorque(torque, ForceMode.VelocityChange);
        }
    }


    /// <summary>
    /// Samples a cubic Bezier curve into the rope's line renderer. The curve runs from the balloon,
    /// through a control point below it and one above the anchor, and ends at the joint's connected
    /// anchor.
    /// </summary>
    public static void  DrawRope(BalloonComponent balloon, Rigidbody connectedBody, float physicalLevelScaleUp)
    {
        var lineRenderer = balloon.rope;
        var rb = balloon.rb;
        
        lineRenderer.positionCount = ROPE_STEPS;

        var bezierPoints = new Vector3[4];
        
        // if connected body is active, draw the rope.
        if (connectedBody.gameObject.activeInHierarchy) {
            bezierPoints[0] = rb.position;
            // 200f/100f is 2 units down, scaled per axis by the balloon's local scale and then
            // taken into world space, so the rope leaves the balloon heading downward.
            bezierPoints[1] = rb.position + rb.transform.TransformVector(Vector3.Scale(200f / 100f * Vector3.down, rb.transform.localScale));
            // Lifts the third control point by three level-scale units along the anchor's
            // startUpVector, so the rope meets the anchor from above.
            bezierPoints[2] = connectedBody.transform.TransformPoint(balloon.joint.connectedAnchor) +
                              3f * physicalLevelScaleUp *
                              connectedBody.transform.TransformVector(balloon.startUpVector);
            bezierPoints[3] = connectedBody.transform.TransformPoint(balloon.joint.connectedAnchor);
        }
        else  {
            // With the anchor inactive, the rope hangs one world unit straight down, with evenly
            // spaced control points giving a straight line.
            bezierPoints[0] = rb.position;
            bezierPoints[1] = rb.position + 33f / 100f * Vector3.down;
            bezierPoints[2] = rb.position + 66f / 100f * Vector3.down;
            bezierPoints[3] = rb.position + 100f / 100f * Vector3.down;
        }

        for (int i = 0; i < ROPE_STEPS; ++i) {
            // t runs from 0 to 1 inclusive: with 10 steps, i = 9 gives 9/9 = 1, so the last vertex
            // lands on the endpoint.
            var t = i * 1f / (ROPE_STEPS - 1);
            var point = PalazzoAux.CalculateCubicBezierPoint(
                t,
                bezierPoints[0],
                bezierPoints[1],
                bezierPoints[2],
                bezierPoints[3]
            );

            lineRenderer.SetPosition(i, point);
        }
    }
}
