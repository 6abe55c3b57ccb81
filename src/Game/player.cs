/*
 * Keeps the racer's per-run state in static fields, such as health, lives, score, countdown,
 * speed, items, keys and timers, and advances it once per frame through HandleGameLogic. Reset
 * starts a level and ends by calling ResetLifeValues, which also restores health and speed after
 * each death. Item pickups arrive through HandleItem and bullet hits through HandleBullet. Both of
 * these, like SimpleKill, only change fields, and the frame logic then turns health at or below
 * zero into an explosion, a lost life or game over. Reaching the final gate scores the run, stores
 * level progress and ends the game, and SetGameOverAndUploadHighscore submits the score at most
 * once per Reset.
 */
#region RocketRacer Namespace Level
namespace RocketRacer.Game
{
    using RocketRacer.GameScreens;
    using RocketRacer.Game.Items;
    using RocketRacer.Helpers;
    using System.Windows.Forms;
    using System.Drawing;
    using Microsoft.DirectX;
    using Microsoft.DirectX.DirectInput;
    using Microsoft.DirectX.Direct3D;
    using Microsoft.DirectX.DirectSound;
    using Microsoft.DirectX.AudioVideoPlayback;
    using System.Xml.Serialization;
    using System;
    using RocketRacer.Game.Gates;
    using RocketRacer.Input;
    using RocketRacer.Graphics;
    using RocketRacer.Game.Bullets;


    ///<summary>
    /// The Player class holds all required information for the game, for example the current speed, health, 
    /// motor sounds and so on
    ///</summary>
	internal static class Player
    {
        /// <summary>
        /// Item picked up but not yet in use; a left click or A button press in HandleGameLogic
        /// moves it to activeItem.
        /// </summary>
        public static Item collectedItem = null;
        /// <summary>
        /// Item currently in effect; HandleGameLogic updates it each frame and drops it, adding 100
        /// points, once its Update returns true.
        /// </summary>
        public static Item activeItem = null;
        /// <summary>
        /// player has the keys to open the key gate
        /// </summary>
        public static bool[] gotKey = new bool[3];
        /// <summary>
        /// remaining time to show that this key is needed
        /// </summary>
        public static int[] remToRemoveKey = new int[3];
        /// <summary>
        /// Set by the warp tunnel check on each controllable frame; while true the Speed getter
        /// reads higher, the countdown pauses and SpeedItemActive holds.
        /// </summary>
        public static bool currentlyInTunnel = false;
        /// <summary>
        /// Countdown in seconds; HandleGameLogic lowers it by one per tick and kills the player at
        /// zero, and AddPlayTimeInSeconds raises it up to MaxPlayTime. Reset does not touch it.
        /// </summary>
        public static int playTimeInSeconds = 0;
        /// <summary>
        /// Total game time
        /// </summary>
        public static int gameTimeMs = 0;
        /// <summary>
        /// Life time of player since life was reset / Player created
        /// Do not count explosion or reset life time for it
        /// </summary>
        public static int lifeTimeMs = 0;
        public static bool diedThroughBlackHole = false;
        /// <summary>
        /// Set only by HandleBullet when a hit takes health below zero; Reset clears it.
        /// </summary>
        public static bool diedThroughSuicide = false;
        /// <summary>
        /// Set true on reaching the final gate and false on the last death; Reset does not clear
        /// it.
        /// </summary>
        public static bool victory = false;
        public const int MaxPlayTime = 60;

        public const float MaxHealth = 1f;
        /// <summary>
        /// Only SetGameOverAndUploadHighscore sets this and only Reset clears it; once it is set,
        /// HandleGameLogic only runs down its timers.
        /// </summary>
        private static bool gameOver = false;
        public static bool GameOver
        {
            get { return gameOver; }
        }
        private const int DefaultNumberOfLifes = 3;
        /// <summary>
        /// Guards SetGameOverAndUploadHighscore so the score is submitted at most once between
        /// Resets.
        /// </summary>
        private static bool alreadyUploadedHighscore = false;
        public static string levelName = "Easy Flight";
        public static float health = Player.MaxHealth;
        ///<summary>
        /// number of lives the player have left
        ///</summary>
        public static int lifes = DefaultNumberOfLifes;
        public static int score = 0;
        /// <summary>
        /// Set to 700 ms by SetCameraWobbel and run down to 0 by HandleGameLogic.
        /// </summary>
        public static int cameraWobbelTimeoutMs = 0;
        public const int MaxCameraWobbelTimeoutMs = 700;
        public static float cameraWobbelFactor = 1.0f;
        public const float MinSpeed = 0.25f;
        public const float DefaultSpeed = 0.5f;
        public const float MaxSpeed = 0.8f;
        /// <summary>
        /// Raw speed: the Speed getter adds the tunnel boost, while the motor pitch and
        /// SetStartingSpeed use this field directly.
        /// </summary>
        private static float speed = DefaultSpeed;
        public static float Speed
        {
            get
            {
                // Tunnel boost: a raw 0.8 reads as about 0.97, and 0.5 as about 0.61.
                if (currentlyInTunnel == true)
                    return speed * 1.2121212f;
                else
                    return speed;
            }
            set
            {
                // The value is stored first and then clamped by mode: normally 0.8 caps it, while
                // with a speed item, a speed gate or a tunnel 1.0 does.
                speed = value;
                if (!SpeedItemActive)
                {
                    if (speed > MaxSpeed)
                        speed = MaxSpeed;
                    // The lower bound waits until the first 1000 ms of a life are over. For
                    // example, 0.1 stays 0.1 at 500 ms of life time but becomes 0.25 at 1200 ms.
                    if (speed < MinSpeed && lifeTimeMs > LifeTimeZoomAndAccelerateMs)
                        speed = MinSpeed;
                }
                else
                {
                    if (speed > 1f)
                        speed = 1f;
                    // While a speed gate is still running, no lower bound applies at all.
                    if (speedGateTimeout == 0 && speed < MinSpeed)
                        speed = MinSpeed;
                }
            }
        }
        public static float defaultMovementSpeedPerSecond = 2000;
        /// <summary>
        /// Put back to the default whenever a collected item is activated in HandleGameLogic.
        /// </summary>
        public static float movementSpeedPerSecond = defaultMovementSpeedPerSecond;
        /// <summary>
        /// For 50 Hz refreshrate
        /// 0.15f: 3.88 Sec
        /// </summary>
        public const float DefaultSlideFactor = 0.15f;
        public const float MaxSlideFactor = 0.3f;
        /// <summary>
        /// Put back to DefaultSlideFactor by Reset.
        /// </summary>
        public static float slideFactor = DefaultSlideFactor;
        public const int MaxGateMessageTimeoutMs = 6000;
        public static string currentGateMessage = "";
        public const int MaxItemMessageTimeoutMs = 6000;
        public static string currentItemMessage = "";

        /// <summary>
        /// Set on every HandleItem call, keys included.
        /// </summary>
        public static Item lastCollectedItem = null;
        public const int MaxExplosionTimeoutMs = 1200;
        /// <summary>
        /// explosion timeout
        /// </summary>
        public static int explosionTimeoutMs = -1;
        /// <summary>
        /// Second and third explosion timers, started only on the final death at 1.6 and 2.1 times
        /// MaxExplosionTimeoutMs (1920 and 2520 ms). Like the first timer, they pause the countdown
        /// while they run.
        /// </summary>
        public static int explosionTimeoutMs2 = -1;
        public static int explosionTimeoutMs3 = -1;
        /// <summary>
        /// For the first 1000 ms of a life the rocket cannot be controlled and speed may stay below
        /// MinSpeed; the same value also sets the countdown tick.
        /// </summary>
        public const int LifeTimeZoomAndAccelerateMs = 1000;
        public const float RotationSpeedPerMouseMovement = 0.0015f;
        public const int MaxSpeedGateTimeout = 6666;
        /// <summary>
        /// Milliseconds left of a speed gate boost; while above 0 the speed item mode holds, the
        /// minimum speed does not apply and star music is not started.
        /// </summary>
        public static int speedGateTimeout = 0;


        public static void AddPlayTimeInSeconds(int addSeconds)
        {
            Mission.AddGameText(Mission.RocketRacerHelpTexts2.TimeBonus);
            playTimeInSeconds += addSeconds;
            // Caps the countdown; for example, 57 plus 7 gives 60, not 64.
            if (playTimeInSeconds > Player.MaxPlayTime) playTimeInSeconds = Player.MaxPlayTime;
        }

        /// <summary>
        /// True for an active speed item, a running speed gate or being inside a warp tunnel;
        /// HandleGameLogic then sets Speed to 1.0 each frame.
        /// </summary>
        public static bool SpeedItemActive
        {
            get
            {
                return ((activeItem != null && activeItem.Type == (int)(ItemType.Speed)) ||
                    speedGateTimeout > 0 || currentlyInTunnel == true);
            }
        }
        public static bool ShieldItemActive { get { return activeItem != null && activeItem.Type == (int)(ItemType.Shield); } }

        /// <summary>
        /// False during the first second of a life, while the first explosion timer runs, and after
        /// game over; collisions and tunnel checks are skipped then.
        /// </summary>
        public static bool CanControlRocket
        {
            get { return Player.lifeTimeMs > LifeTimeZoomAndAccelerateMs && Player.explosionTimeoutMs < 0 && !Player.GameOver; }
        }

        public static void SetStartingSpeed(float percentage)
        {
            // Writes the field directly and skips the Speed clamps: 2 gives 0.5, and 4 gives 1.0.
            speed = percentage * MinSpeed;
        }
        public static void SetCameraWobbel(float wobbelFactor)
        {
            // HandleGameLogic counts this down each frame.
            cameraWobbelTimeoutMs = MaxCameraWobbelTimeoutMs;
            cameraWobbelFactor = wobbelFactor;
        }

        /// <summary>
        /// Clears the run's score, health, lives, items, keys, explosion timers and flags for a new
        /// level; victory, playTimeInSeconds and movementSpeedPerSecond are left as they are.
        /// </summary>
        public static void Reset(string setLevelName)
        {
            levelName = setLevelName;
            gameOver = false;
            alreadyUploadedHighscore = false;

            gameTimeMs = 0;
            health = MaxHealth;

            lifes = DefaultNumberOfLifes;
            score = 0;
            slideFactor = DefaultSlideFactor;
            explosionTimeoutMs = -1;
            explosionTimeoutMs2 = -1;
            explosionTimeoutMs3 = -1;
            collectedItem = null;
            activeItem = null;
            diedThroughBlackHole = false;
            diedThroughSuicide = false;
            currentlyInTunnel=false;
            for (int i = 0; i < Player.gotKey.Length; i++)
            {
                Player.gotKey[i] = false;
                Player.remToRemoveKey[i] = 0;
            }

            // Must come after gameOver is cleared, so ResetLifeValues refills health and sets
            // MinSpeed instead of leaving speed at zero.
            ResetLifeValues();
        }

        /// <summary>
        /// Runs at Reset and on each death. On death the explosion timer is set first, so
        /// lifeTimeMs stays at 0 until that timer ends.
        /// </summary>
        public static void ResetLifeValues()
        {
            lifeTimeMs = 0;
            cameraWobbelTimeoutMs = 0;
            speedGateTimeout = 0;
            // On game over, speed is left at 0 and health is not refilled.
            if (GameOver == true)
                speed = 0f;
            else
            {
                health = MaxHealth;
                speed = Player.MinSpeed;
            }
        }
        public static void SetGameOverAndUploadHighscore()
        {
            // On victory the remaining lives have already been added to the score before they are
            // zeroed here.
            lifes = 0;
            gameOver = true;
            speed = 0f;

            if (alreadyUploadedHighscore == false)
            {
                alreadyUploadedHighscore = true;

                Highscores.SubmitHighscore(score, levelName);
            }
        }
        /// <summary>
        /// Applies a picked-up item: it shows the collect effect and sound, then either acts at
        /// once (health, extra life, keys) or stores the item for activation.
        /// </summary>
        public static void HandleItem(GameAsteroidManager asteroidManager, Item item)
        {
            Player.lastCollectedItem = item;

            // The collect effect appears 450 units ahead of the camera, along the view direction
            // taken from the inverse view matrix and tilted slightly down.
            EffectManager.AddItemCollect(GraphicForm.CameraPos +
                450f * Vector3.TransformNormal(new Vector3(0, -0.01f, 1),
                RocketRacer.Graphics.GraphicForm.InverseViewMatrix));
            // Item types numbered at or above Key01 play the gate key sound instead of the item
            // sound.
            if (item.Type >= (int)(ItemType.Key01))
                EffectManager.PlaySoundEffect(EffectManager.EffectSoundType.GateKeyOpen);
            else
                EffectManager.PlaySoundEffect(EffectManager.EffectSoundType.ItemCollect);

            switch ((ItemType)item.Type)
            {
                case ItemType.Health:
                    // For example, 0.7 plus 0.5 gives 1.2, which is capped to 1.0.
                    health += 0.5f;
                    if (health > MaxHealth)
                        health = MaxHealth;
                    Mission.AddGameText(Mission.RocketRacerHelpTexts1.Health);
                    // The health item is briefly put into activeItem so one Update runs on it, its
                    // time is then zeroed, and the previous activeItem is put back; collectedItem
                    // serves as the holder and is left null.
                    collectedItem = activeItem;
                    activeItem = Item.CreateItem(ItemType.Health);
                    activeItem.Update(asteroidManager);
                    activeItem.time = 0;
                    activeItem = collectedItem;
                    collectedItem = null;
                    break;
                case ItemType.Gravitron:
                    Mission.AddGameText(Mission.RocketRacerHelpTexts1.Gravitron);
                    // Gravitron, Speed and Shield wait in collectedItem, replacing any item
                    // already waiting there, until the player activates them.
                    Player.collectedItem = Item.CreateItem(ItemType.Gravitron);
                    break;
                case ItemType.Speed:
                    Mission.AddGameText(Mission.RocketRacerHelpTexts1.Speed);
                    Player.collectedItem = Item.CreateItem(ItemType.Speed);
                    break;
                case ItemType.Shield:
                    Mission.AddGameText(Mission.RocketRacerHelpTexts1.Shield);
                    Player.collectedItem = Item.CreateItem(ItemType.Shield);
                    break;
                case ItemType.ExtraLife:
                    // Takes effect at once, then runs the same one-Update swap through activeItem
                    // as the health item.
                    Player.lifes++;
                    Mission.AddGameText(Mission.RocketRacerHelpTexts1.ExtraLife);
                    collectedItem = activeItem;
                    activeItem = Item.CreateItem(ItemType.ExtraLife);
                    activeItem.Update(asteroidManager);
                    activeItem.time = 0;
                    activeItem = collectedItem;
                    collectedItem = null;
                    break;
                case ItemType.Key01:
                    Mission.AddGameText(Mission.RocketRacerHelpTexts1.YellowKey);
                    // Keys fill gotKey slots 0, 1 and 2 for Key01, Key02 and Key03.
                    Player.gotKey[0] = true;
                    break;
                case ItemType.Key02:
                    Mission.AddGameText(Mission.RocketRacerHelpTexts1.BlueKey);
                    Player.gotKey[1] = true;
                    break;
                case ItemType.Key03:
                    Mission.AddGameText(Mission.RocketRacerHelpTexts1.OrangeKey);
                    Player.gotKey[2] = true;
                    break;
            }
        }
        
        ///<summary>
        /// was inside SetPosition
        /// GameLogic includes: 
        /// 1) Playtime + LifeTime
        /// 2) Different messages
        /// 3) Virtual Joystick to control LifeTime
        /// 4) Collision (asteroids, warp gates, warp ...)
        /// 5) Set/Update Level Values + Xml
        ///</summary>
        public static void HandleGameLogic(GameAsteroidManager asteroidManager, RocketRacerForm form)
        {
            // Explosion timers use -1 for not started; a finished one goes back to -1, so control
            // and the countdown resume.
            if (explosionTimeoutMs >= 0)
            {
                explosionTimeoutMs -= ElapsedTime.MsLastFrame;
                if (explosionTimeoutMs < 0) explosionTimeoutMs = -1;
            }
            if (explosionTimeoutMs2 >= 0)
            {
                explosionTimeoutMs2 -= ElapsedTime.MsLastFrame;
                if (explosionTimeoutMs2 < 0) explosionTimeoutMs2 = -1;
            }
            if (explosionTimeoutMs3 >= 0)
            {
                explosionTimeoutMs3 -= ElapsedTime.MsLastFrame;
                if (explosionTimeoutMs3 < 0) explosionTimeoutMs3 = -1;
            }
            // The wobble timer stops at 0.
            if (cameraWobbelTimeoutMs > 0)
            {
                cameraWobbelTimeoutMs -= ElapsedTime.MsLastFrame;
                if (cameraWobbelTimeoutMs < 0) cameraWobbelTimeoutMs = 0;
            }

            // The timers above keep running after game over so explosions can finish. Nothing
            // below runs once the game is over, which also keeps victory scoring from repeating.
            if (GameOver) return;


            // One second is taken off the countdown only while no explosion is running and the
            // player is not in a tunnel.
            if (explosionTimeoutMs == -1 && explosionTimeoutMs2 == -1 && explosionTimeoutMs3 == -1 &&
                (ElapsedTime.EveryMs(LifeTimeZoomAndAccelerateMs) &&
                currentlyInTunnel == false)
                ) 
            {
                // At 0 the player dies and the count stays at 0. From 5 down to 1 a warning beep
                // plays on each tick, with texts at 5 and 3.
                playTimeInSeconds--;
                if (playTimeInSeconds <= 0)
                {
                    // SimpleKill only zeroes health; the explosion and life loss happen further
                    // down in this same call.
                    SimpleKill();
                    playTimeInSeconds = 0;
                }
                else if (playTimeInSeconds <= 5)
                {
                    if (playTimeInSeconds == 5)
                        Mission.AddGameText(Mission.RocketRacerHelpTexts2.Faster);
                    else if (playTimeInSeconds == 3)
                        Mission.AddGameText(Mission.RocketRacerHelpTexts2.TimeRunsOut);
                    EffectManager.PlaySoundEffect(EffectManager.EffectSoundType.BeepWarning);
                }
            }
            if (SpeedItemActive)
                Speed = 1.0f;
 
            // gameTimeMs only grows further down in this call, so the motor sound starts on the
            // first frame after Reset.
            if (gameTimeMs == 0)
            {
                asteroidManager.PlayRocketMotorSound(0.86f);
            }

            // Stops at 0, which the music check below and the Speed setter need.
            if (speedGateTimeout > 0)
            {
                speedGateTimeout -= ElapsedTime.MsLastFrame;
                if (speedGateTimeout < 0) speedGateTimeout = 0;
            }

            if (collectedItem != null)
            {
                // Activating an item stops the shield and gravitron sounds, resets movement speed
                // and adds 20 points.
                if (GameForm.Mouse.LeftButtonNowPressed || RocketRacer.Input.XInput.AButtonNowPressed)
                {
                    EffectManager.StopShieldEffectSound();
                    EffectManager.StopGravitronSound();
                    activeItem = collectedItem;
                    collectedItem = null;
                    movementSpeedPerSecond = defaultMovementSpeedPerSecond;
                    score += 20;
                }
            }

            // Star music is started only for a speed item or a tunnel, not while a speed gate
            // runs.
            if (SpeedItemActive && speedGateTimeout == 0)
                form.music.PlayStarItemMusic();


            // An Update that returns true ends the item, and finishing one adds 100 points.
            if (activeItem != null && activeItem.Update(form.asteroidManager))
            {
                activeItem = null;
                score += 100;
            }

            if (!GameOver)
            {
                gameTimeMs += ElapsedTime.MsLastFrame;
                // lifeTimeMs pauses while the first explosion runs, so a new life's first-second
                // rules only start after it ends.
                if (explosionTimeoutMs == -1)
                    lifeTimeMs += ElapsedTime.MsLastFrame;
            }
            for (int i = 0; i < 3; i++)
            {
                // A key timer counts down only from a positive value; reaching 0 or below takes
                // that key away.
                if (Player.remToRemoveKey[i] > 0)
                {
                    Player.remToRemoveKey[i] -= ElapsedTime.MsLastFrame;
                    if (Player.remToRemoveKey[i] <= 0)
                        Player.gotKey[i] = false;
                }
            }

            
            // Uses the raw speed, so the tunnel boost does not change the pitch: 0.25 gives 0.885,
            // and 0.8 gives 1.38.
            asteroidManager.ChangeRocketMotorPitchEffect(0.66f + Player.speed * 0.9f);


            if (CanControlRocket)
            {
                // oldHealth lets the low energy warning fire only on the frame health crosses
                // 0.25, and marks full-health hits.
                float oldHealth = health;
                float impactSpeed = asteroidManager.PlayerAsteroidCollision();
                if (impactSpeed > 0f && !ShieldItemActive)
                {
                    // Damage is 0.1 plus 1.5 times the impact speed, so an impact of 0.2 costs
                    // 0.4. A hit taken at full health leaves 0.1 instead of killing.
                    health -= 0.1f + impactSpeed * 1.5f;
                    if (oldHealth == MaxHealth && health <= 0f) health = 0.1f;
                    // Any unshielded hit also drops speed to the minimum.
                    Player.Speed = MinSpeed;
                }
                if (asteroidManager.PlayerGateCollision(asteroidManager, GraphicForm.CameraPos))
                {
                    // Hitting a gate kills outright, with the death handled below.
                    SimpleKill();
                }

                // CHECK WARP TUNNELS!
                Vector3 cameraPos = GraphicForm.CameraPos;
                bool playerInAnyWarpTunnel = false;
                bool playerOnTunnelBorder = false;
                bool playerOnTunnelEnd = false;
                bool isOnSide;
                bool isOnEnd;
                // Each tunnel reports whether the camera is inside it, on its side or on its end;
                // being inside any one tunnel counts.
                foreach (WarpTunnel tunnel in asteroidManager.warpTunnels)
                {
                    isOnSide = false;
                    isOnEnd = false;
                    if (tunnel.InsideThisTunnel(cameraPos, out isOnSide,
                        out isOnEnd) == true)
                    {
                        playerInAnyWarpTunnel = true;
                        // Entering a tunnel while not on its side kills once a life is older than
                        // 1500 ms; when already inside, or in a life's first 1500 ms, it does not.
                        if (currentlyInTunnel == false && isOnSide == false &&
                            lifeTimeMs > 1500)
                        {
                            health = 0f;
                        }
                    }
                    if (isOnSide == true) playerOnTunnelBorder = true;
                    if (isOnEnd == true) playerOnTunnelEnd = true;
                }
                if (playerInAnyWarpTunnel == false && currentlyInTunnel == true &&
                    playerOnTunnelBorder == false)
                {//was in tunnel and is out of tunnel
                    // Leaving every tunnel without touching a border kills when the camera is on a
                    // tunnel end, again only after 1500 ms of life.
                    if (playerOnTunnelEnd == true &&
                        lifeTimeMs > 1500)
                    {
                        health = 0f;
                    }
                }
                // Must follow the loop, since the checks above compare this frame against the
                // previous one.
                currentlyInTunnel = playerInAnyWarpTunnel;

                // For example, health falling from 0.4 to 0.2 shows the warning, while health at 0
                // shows none because death follows.
                if (health > 0f && health <= 0.25f && oldHealth > 0.25f)
                    Mission.AddGameText(Mission.RocketRacerHelpTexts2.WarningEnergyLow);
            }


            GateManager.Update();
            // Every death path ends here, whether from asteroids, gates, tunnels, the countdown,
            // SimpleKill or bullets.
            if (health <= 0f)
            {
                health = 0f;

                EffectManager.StopShieldEffectSound();
                EffectManager.StopGravitronSound();
                if (!form.music.IsPlayingGameMusic) form.music.StartGameMusic();

                // The explosion timer blocks control and lifeTimeMs for 1200 ms. ResetLifeValues
                // runs before any game over is set, so health refills to 1 even on the last life.
                explosionTimeoutMs = Player.MaxExplosionTimeoutMs;
                EffectManager.AddExplosion(GraphicForm.CameraPos +
                    450f * Vector3.TransformNormal(new Vector3(0, 0.01f, 1),
                    RocketRacer.Graphics.GraphicForm.InverseViewMatrix), 125f);
                Player.ResetLifeValues();

                // A spare life costs one and adds 7 seconds; with none left, three more
                // explosions, the two later timers and game over follow.
                if (Player.lifes > 0)
                {
                    EffectManager.PlayExplosionSound();
                    Player.lifes--;
                    AddPlayTimeInSeconds(7);
                }
                else
                {
                    EffectManager.AddExplosion(GraphicForm.CameraPos +
                        450f * Vector3.TransformNormal(new Vector3(0, 0.01f, -0.1f),
                        RocketRacer.Graphics.GraphicForm.InverseViewMatrix), 125f);
                    EffectManager.AddExplosion(GraphicForm.CameraPos +
                        450f * Vector3.TransformNormal(new Vector3(0, 0.45f, 0.2f),
                        RocketRacer.Graphics.GraphicForm.InverseViewMatrix), 125f);
                    EffectManager.AddExplosion(GraphicForm.CameraPos +
                        450f * Vector3.TransformNormal(new Vector3(0.25f, -0.15f, 0.4f),
                        RocketRacer.Graphics.GraphicForm.InverseViewMatrix), 125f);


                    victory = false;
                    explosionTimeoutMs2 = (int)(1.6f * Player.MaxExplosionTimeoutMs);
                    explosionTimeoutMs3 = (int)(2.1f * Player.MaxExplosionTimeoutMs);
                    
                    Player.SetGameOverAndUploadHighscore();
                    asteroidManager.StopRocketMotorSound();
                    asteroidManager.PlayDefeatSound();
                }
                
                Player.collectedItem = null;
                Player.activeItem = null;
                // Goes through the setter after any game over, so speed ends at MinSpeed rather
                // than 0.
                Player.Speed = MinSpeed;
                
                // Clears the nearby asteroids so the next life does not start inside one.
                asteroidManager.KillAllInnerSectorAsteroids();
            }
            
            // The final gate is the level goal; within 200 units the level counts as won.
            if ((asteroidManager.gates[(int)GateType.FinalGate][0].Position -
                GraphicForm.CameraPos).Length() < 200f)
            {
                victory = true;
                EffectManager.StopShieldEffectSound();
                EffectManager.StopGravitronSound();
                if (!form.music.IsPlayingGameMusic) form.music.StartGameMusic();

                // Scores 4000 per life left, a time bonus of 1 point per 25 ms under
                // CurrentLevel.Length / 2 seconds (integer division), and 1000 times health. For
                // example, 2 lives, a length of 120, 40000 ms played and health 0.6 give 8000 +
                // 800 + 600.
                Player.score += (Player.lifes) * 4000;
                int max = asteroidManager.CurrentLevel.Length / 2 * LifeTimeZoomAndAccelerateMs;
                if (Player.gameTimeMs < max)
                    Player.score += (max - Player.gameTimeMs) / 25;
                Player.score += (int)(Player.health * 1000f);
                GameForm.Mouse.Update();
                GameForm.Keyboard.Update();


                // Stores the next level number only when it is higher than the saved one, and
                // saves it at once.
                if ((Level.currentLevelNumber + 1) > RocketRacer.Properties.Settings.Default.CompletedLevel)
                {
                    RocketRacer.Properties.Settings.Default.CompletedLevel = Level.currentLevelNumber + 1;
                    RocketRacer.Properties.Settings.Default.Save();
                }

                Player.collectedItem = null;
                Player.activeItem = null;
                // Ends the run here; lifes, activeItem and collectedItem are already counted or
                // cleared, and the GameOver return stops later frames.
                SetGameOverAndUploadHighscore();
                asteroidManager.StopRocketMotorSound();
                asteroidManager.PlayVictorySound();
            }
        }

        /// <summary>
        /// Only marks death: it zeroes health, drops items and slows the rocket down. The health
        /// check in HandleGameLogic does the explosion and life loss.
        /// </summary>
        public static void SimpleKill()
        {
            health = 0f;
            collectedItem = null;
            activeItem = null;
            Speed = MinSpeed;
        }

        public static void HandleBullet(GameAsteroidManager gameAsteroidManager, Bullet bullet)
        {
            // Each bullet costs 0.2 health. Only a result below zero sets diedThroughSuicide, so
            // 0.2 dropping to exactly 0 still dies in HandleGameLogic, but without the flag.
            health -= 0.2f;
            if (health < 0) { diedThroughSuicide = true;
                Log.Write("Player killed himself"); SimpleKill(); }
        }
    }
}
#endregion
