using Microsoft.Xna.Framework;
using TheBridge.Cameras;
using TheBridge.GameElements;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.Levels.Enums;
using TheBridge.Rendering;

namespace TheBridge.Levels
{
    /// <summary>
    /// A level whose layout is missing from this copy of the game (World2Level4, World3Level1). It is not that
    /// puzzle: it is the plainest level that lets play go on, a start, a floor and the goal to the next level.
    /// </summary>
    class MissingLayoutLevel : LevelBase
    {
        public MissingLayoutLevel(LevelTitle levelTitle, ImageType backgroundImage, string song)
            : base(levelTitle, 0.0055f, Vector2.UnitY)
        {
            camera = new GameCamera(BoxStatic.FromGridPosition(2.5f, 1.5f), 712);
            camera.cinematics.Add(BoxStatic.FromGridPosition(4.5f, 1.5f), 0, 1.5f, 0);
            camera.cinematics.Add(BoxStatic.FromGridPosition(2.5f, 1.5f), 0, 1, 1);
            camera.cinematics.Run();

            background = new BackgroundManager(this, backgroundImage);

            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            Reset();

            GameWorld.audioManager.LoadSong(song, @"Music\" + song);
            GameWorld.audioManager.SongPlay(song, true);
        }

        public override void AddGoal()
        {
            base.AddGoal();
            LevelObjects.Add(new Goal(this, BoxStatic.FromGridPosition(4.5f, 1.5f), 0, 0.0801f, LevelManager.GetNextLevel(levelTitle), ImageType.Doorway, true));
        }

        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();
            for (int i = 0; i < 6; i++)
            {
                PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(i, 2), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            }
        }

        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();
            PlayerStartPosition = BoxStatic.FromGridPosition(0.5f, 1f);
            PlayerStartRotation = 0f;
        }
    }
}
