/*
 * Shared static state for four character slots, filled each frame from player input or an AI
 * planner and then turned into motion. checkPlayerControl clears every slot's touched and moving
 * flags, then sets two human slots from keys or touch zones. AIUpdate sets slots 3 and 4 from the
 * target that getBestAIMovement picks. updateMovement then moves each living slot whose flags are
 * both set along its stored angle. Because checkPlayerControl clears all four slots, any AI flags
 * written before it in the same frame are lost.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameActionStatus
{
    public static bool[] isLeft = new bool[4], isRight = new bool[4], isUp = new bool[4], isDown = new bool[4];
    /// <summary>
    /// Indexed by slot 0 to 3; a slot moves only when both of its entries are true.
    /// </summary>
    public static bool[] playerAreaTouched = new bool[4], isMoving = new bool[4];
    /// <summary>
    /// Heading in whole degrees, counterclockwise from +x, so 90 is up and 270 is down.
    /// </summary>
    public static int[] angle = new int[4];
    /// <summary>
    /// Upper bound of every slot loop; the arrays have exactly four entries, so it cannot grow past
    /// 4.
    /// </summary>
    public static int playerCount = 4;
    public static Touch[] touches = new Touch[4];//保存手指的状态
    public static Vector2[] dropPosition = new Vector2[4];//记录玩家开始触碰的位置

    /// <summary>
    /// Last planned target of each AI slot: index 0 for slot 3, index 1 for slot 4.
    /// </summary>
    public static Vector2[] bestAIDestination = new Vector2[2];
    /// <summary>
    /// AICD accumulates frame time in seconds toward AICDCD and decides which frames AIUpdate
    /// skips.
    /// </summary>
    public static float AICD = 0, AICDCD = 0.5f;

    /// <summary>
    /// Steps by speed*deltaTime along the angle converted to radians; speed 2, deltaTime 0.02 and
    /// angle 90 add (0, 0.04). Dead slots and slots without input stay where they are.
    /// </summary>
    public static void updateMovement()//用来更新玩家角色的移动
    {
        for (int i = 1; i <= playerCount; i++)
        {
            if (GameStatus.player[i - 1].hp > 0 && playerAreaTouched[i - 1])
            {
                if (isMoving[i - 1])
                {
                    GameStatus.player[i - 1].position += new Vector2(GameStatus.player[i - 1].speed * Time.deltaTime * Mathf.Cos(angle[i - 1] * Mathf.PI / 180), GameStatus.player[i - 1].speed * Time.deltaTime * Mathf.Sin(angle[i - 1] * Mathf.PI / 180));

                    // Each axis is clamped separately after the step, to x in [-6, 6] and y in
                    // [-3.2, 2.6], so a diagonal move at an edge slides along it.
                    if (GameStatus.player[i - 1].position.x > 6)
                    {
                        GameStatus.player[i - 1].position.x = 6;
                    }
                    if (GameStatus.player[i - 1].position.x < -6)
                    {
                        GameStatus.player[i - 1].position.x = -6;
                    }
                    if (GameStatus.player[i - 1].position.y > 2.6f)
                    {
                        GameStatus.player[i - 1].position.y = 2.6f;
                    }
                    if (GameStatus.player[i - 1].position.y < -3.2f)
                    {
                        GameStatus.player[i - 1].position.y = -3.2f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the input state from scratch on each call; any flag not set again during the call
    /// stays false.
    /// </summary>
    public static void checkPlayerControl()//检查玩家输入
    {
        int j = 0;
        for (int i = 1; i <= playerCount; i++)
        {
            playerAreaTouched[i - 1] = false;
            isMoving[i - 1] = false;
        }
        if (GameStatus.isLanGame && GameStatus.isHostPlayer)
        {
            j = 2;//保证联机时玩家控制p3，p4
        }
        else
        {
            j = 0;//保证本地双人模式玩家控制p1，p2
        }

        // Keyboard input is read only on Windows and touch only on the Other family; on any other
        // family both human slots stay idle.
        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
        {
            // WASD drives slot j and the arrow keys drive slot j+1. Side keys are tested first: A
            // with W gives 135, A alone gives 180, and W with S but no side key gives 270 because
            // S is tested before W.
            if (Input.GetKey(KeyCode.A))
            {
                playerAreaTouched[0 + j] = true;
                isMoving[0 + j] = true;
                if (Input.GetKey(KeyCode.W))
                {
                    angle[0 + j] = 135;
                }
                else if (Input.GetKey(KeyCode.S))
                {
                    angle[0 + j] = 225;
                }
                else
                {
                    angle[0 + j] = 180;
                }
            }
            else if (Input.GetKey(KeyCode.D))
            {
                playerAreaTouched[0 + j] = true;
                isMoving[0 + j] = true;
                if (Input.GetKey(KeyCode.W))
                {
                    angle[0 + j] = 45;
                }
                else if (Input.GetKey(KeyCode.S))
                {
                    angle[0 + j] = 315;
                }
                else
                {
                    angle[0 + j] = 0;
                }
            }
            else if (Input.GetKey(KeyCode.S))
            {
                playerAreaTouched[0 + j] = true;
                isMoving[0 + j] = true;
                angle[0 + j] = 270;
            }
            else if (Input.GetKey(KeyCode.W))
            {
                playerAreaTouched[0 + j] = true;
                isMoving[0 + j] = true;
                angle[0 + j] = 90;
            }
            // Same mapping as the WASD block, with the arrow keys driving the second slot.
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                playerAreaTouched[1 + j] = true;
                isMoving[1 + j] = true;
                if (Input.GetKey(KeyCode.UpArrow))
                {
                    angle[1 + j] = 135;
                }
                else if (Input.GetKey(KeyCode.DownArrow))
                {
                    angle[1 + j] = 225;
                }
                else
                {
                    angle[1 + j] = 180;
                }
            }
            else if (Input.GetKey(KeyCode.RightArrow))
            {
                playerAreaTouched[1 + j] = true;
                isMoving[1 + j] = true;
                if (Input.GetKey(KeyCode.UpArrow))
                {
                    angle[1 + j] = 45;
                }
                else if (Input.GetKey(KeyCode.DownArrow))
                {
                    angle[1 + j] = 315;
                }
                else
                {
                    angle[1 + j] = 0;
                }
            }
            else if (Input.GetKey(KeyCode.DownArrow))
            {
                playerAreaTouched[1 + j] = true;
                isMoving[1 + j] = true;
                angle[1 + j] = 270;
            }
            else if (Input.GetKey(KeyCode.UpArrow))
            {
                playerAreaTouched[1 + j] = true;
                isMoving[1 + j] = true;
                angle[1 + j] = 90;
            }

        }
        else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Other)
        {
            // Touches are matched by pixel position: x<480 and y<480 go to slot j, x>800 and y<480
            // go to slot j+1, and all others are ignored. When several touches fall in one zone,
            // the later one in the list overwrites the earlier.
            if (Input.touchCount >= 1)
            {
                for (int i = 1; i <= Input.touchCount; i++)
                {
                    if (Input.touches[i - 1].position.x < 480 && Input.touches[i - 1].position.y < 480)//玩家区域1，控制玩家1
                    {
                        playerAreaTouched[0 + j] = true;

                        touches[0 + j].phase = Input.touches[i - 1].phase;//把和玩家控制相关的触摸转移出来（程序里各个部分少指针传递，变量会发生相互更改，不安全）
                        touches[0 + j].position = Input.touches[i - 1].position;//同上
                        if (Input.touches[i - 1].phase == TouchPhase.Began)
                        {
                            dropPosition[0 + j] = Input.touches[i - 1].position;//记录玩家按下的位置，用来计算方向
                        }
                        else if (Input.touches[i - 1].phase == TouchPhase.Moved ||
                        Input.touches[i - 1].phase == TouchPhase.Stationary)
                        {
                            // Within 10 pixels of the press point the slot counts as touched but
                            // not moving, so the character holds still.
                            if (Vector2.Distance(touches[0 + j].position, dropPosition[0 + j]) > 10)//为检测到移动的操作
                            {
                                isMoving[0 + j] = true;
                                // acos of dx over the distance gives 0 to 180 degrees, and below
                                // the press point this is mirrored to 360 minus it. For a press at
                                // (100,100) and the finger at (100,80): dx 0, distance 20, acos
                                // 90, below, so 270 (down).
                                if (touches[0 + j].position.y - dropPosition[0 + j].y >= 0)//角度向右是正
                                {
                                    angle[0 + j] = Mathf.RoundToInt(Mathf.Acos((touches[0 + j].position.x - dropPosition[0 + j].x) / (Vector2.Distance(touches[0 + j].position, dropPosition[0 + j]))) / Mathf.PI * 180);
                                }
                                else
                                {
                                    angle[0 + j] = 360 - Mathf.RoundToInt(Mathf.Acos((touches[0 + j].position.x - dropPosition[0 + j].x) / (Vector2.Distance(touches[0 + j].position, dropPosition[0 + j]))) / Mathf.PI * 180);
                                }
                            }
                        }

                    }
                    else if (Input.touches[i - 1].position.x > 800 && Input.touches[i - 1].position.y < 480)//玩家区域2，控制玩家2
                    {
                        playerAreaTouched[1 + j] = true;
                        touches[1 + j].phase = Input.touches[i - 1].phase;
                        touches[1 + j].position = Input.touches[i - 1].position;
                        if (Input.touches[i - 1].phase == TouchPhase.Began)
                        {
                            dropPosition[1 + j] = Input.touches[i - 1].position;
                        }
                        else if (Input.touches[i - 1].phase == TouchPhase.Moved ||
                        Input.touches[i - 1].phase == TouchPhase.Stationary)
                        {
                            if (Vector2.Distance(touches[1 + j].position, dropPosition[1 + j]) > 10)
                            {
                                isMoving[1 + j] = true;
                                if (touches[1 + j].position.y - dropPosition[1 + j].y >= 0)
                                {
                                    angle[1 + j] = Mathf.RoundToInt(Mathf.Acos((touches[1 + j].position.x - dropPosition[1 + j].x) / (Vector2.Distance(touches[1 + j].position, dropPosition[1 + j]))) / Mathf.PI * 180);
                                }
                                else
                                {
                                    angle[1 + j] = 360 - Mathf.RoundToInt(Mathf.Acos((touches[1 + j].position.x - dropPosition[1 + j].x) / (Vector2.Distance(touches[1 + j].position, dropPosition[1 + j]))) / Mathf.PI * 180);

                                }
                            }
                        }
                    }
                }



            }

        }
        // Only slots 0 and 1 feed humanIsMoving, whichever slots j selected.
        GameStatus.humanIsMoving = isMoving[0] || isMoving[1];
    }

    /// <summary>
    /// Steers AI slots 3 and 4 toward the target chosen by getBestAIMovement, using the same flags
    /// and angle that updateMovement reads.
    /// </summary>
    public static void AIUpdate()//更新电脑自动规划的方案
    {
        AICD += Time.deltaTime;
        // On the frame where the accumulated time passes AICDCD, the timer drops by AICDCD and no
        // planning is done; on every other frame the AI is re-planned. With deltaTime 0.02, the
        // 26th frame reaches 0.52, is skipped, and leaves 0.02.
        if (AICD > AICDCD)
        {
            AICD -= AICDCD;
        }
        else
        {
            // i walks slots 3 and 4: i-2 passes enemyId 1 or 2, and i-3 indexes bestAIDestination.
            for (int i = 3; i <= 4; i++)
            {
                if (GameStatus.player[i - 1].hp > 0)
                {
                    bestAIDestination[i - 1 - 2] = GameActionStatus.getBestAIMovement(i - 2).destination;
                    // Within 0.02 units of the target the slot is released and stands still.
                    if (Vector2.Distance(bestAIDestination[i - 1 - 2], GameStatus.player[i - 1].position) < 0.02f)
                    {
                        playerAreaTouched[i - 1] = false;
                        isMoving[i - 1] = false;
                    }
                    else
                    {
                        playerAreaTouched[i - 1] = true;
                        isMoving[i - 1] = true;
                        // Same acos heading as the touch code, taken from the AI's own position to
                        // its target.
                        if (bestAIDestination[i - 1 - 2].y - GameStatus.player[i - 1].position.y >= 0)
                        {
                            angle[i - 1] = Mathf.RoundToInt(Mathf.Acos((bestAIDestination[i - 1 - 2].x - GameStatus.player[i - 1].position.x) / (Vector2.Distance(bestAIDestination[i - 1 - 2], GameStatus.player[i - 1].position))) / Mathf.PI * 180);
                        }
                        else
                        {
                            angle[i - 1] = 360 - Mathf.RoundToInt(Mathf.Acos((bestAIDestination[i - 1 - 2].x - GameStatus.player[i - 1].position.x) / (Vector2.Distance(bestAIDestination[i - 1 - 2], GameStatus.player[i - 1].position))) / Mathf.PI * 180);
                        }

                    }
                }

            }
        }
    }

    /// <summary>
    /// Builds a list of candidate targets, each with an integer score, and returns the
    /// highest-scoring one. enemyId 1 or 2 pairs the AI in player[enemyId+1] with the human in
    /// player[enemyId-1]; player[1-(enemyId-1)] is the other human. Each branch of the campHP test
    /// adds at least one candidate, so the list is never empty when it is read.
    /// </summary>
    public static AIMovement getBestAIMovement(int enemyId)//找到一个对于电脑最佳规划路径
    {
        float angle = 0;
        List<AIMovement> fangan = new List<AIMovement>();
        int dis = 50;
        int lastDis = 0;
        int index = 1;

        // Ids outside 1 to 2 fall back to 1, which keeps the human and AI indexes within the
        // slots.
        if (enemyId > 2 || enemyId < 1)
        {
            enemyId = 1;
        }

        // Chases the paired human, or else the other one, only if that human is alive and farther
        // from the origin than campHP*0.01 (campHP 500 gives 5). The score is 100 minus ten times
        // its distance to this AI, so distance 3 scores 70.
        if (GameStatus.player[enemyId - 1].hp > 0 && Vector2.Distance(GameStatus.player[enemyId - 1].position, Vector2.zero) > GameStatus.campHP * 0.01f)
        {
            dis = Mathf.RoundToInt(100 - Vector2.Distance(GameStatus.player[enemyId - 1].position, GameStatus.player[enemyId + 1].position) * 10);
            fangan.Add(new AIMovement(GameStatus.player[enemyId - 1].position, dis));
        }
        else if (GameStatus.player[1 - (enemyId - 1)].hp > 0 && Vector2.Distance(GameStatus.player[1 - (enemyId - 1)].position, Vector2.zero) > GameStatus.campHP * 0.01f)
        {
            dis = Mathf.RoundToInt(100 - Vector2.Distance(GameStatus.player[1 - (enemyId - 1)].position, GameStatus.player[enemyId + 1].position) * 10);
            fangan.Add(new AIMovement(GameStatus.player[1 - (enemyId - 1)].position, dis));
        }
        if (GameStatus.campHP > 300)
        {
            // With getTentCount(0) at zero, a 999 target overrides the chase. The target is the
            // human from getClosestHumanId or, if getHumanCount(0) is zero, the corner (±6, ±3.2)
            // in the AI's own quadrant.
            if (GameStatus.getTentCount(0) == 0)
            {
                dis = 999;
                if (GameStatus.getHumanCount(0) > 0)//幸存者吸引，优先军队及生命然后幸存，继续努力和敌人争取建帐篷，以前是生命+怪=生命里所有人
                {

                    fangan.Add(new AIMovement(GameStatus.player[GameStatus.getClosestHumanId(enemyId + 2, 0) - 1].position, dis));
                }
                else if (GameStatus.player[enemyId + 1].position.x < 0)
                {
                    if (GameStatus.player[enemyId + 1].position.y < 0)
                    {
                        fangan.Add(new AIMovement(new Vector2(-6, -3.2f), dis));
                    }
                    else
                    {
                        fangan.Add(new AIMovement(new Vector2(-6, 3.2f), dis));
                    }
                }
                else
                {
                    if (GameStatus.player[enemyId + 1].position.y < 0)
                    {
                        fangan.Add(new AIMovement(new Vector2(6, -3.2f), dis));
                    }
                    else
                    {
                        fangan.Add(new AIMovement(new Vector2(6, 3.2f), dis));
                    }
                }
            }

            else//帐篷数不是0，建造完一个帐篷
            {
                int i;//最佳路径目标 是吸引点
                // Chooses the tent to head for: getClosestTentId is asked with 0 when
                // getGhostCount(0) is 1 or this AI has no tent, and with enemyId otherwise.
                if (GameStatus.getGhostCount(0) == 1 || GameStatus.getTentCount(enemyId) == 0)
                {
                    i = GameStatus.getClosestTentId(1, 0);//怪受玩家1吸引
                }
                else
                {
                    i = GameStatus.getClosestTentId(1, enemyId);//怪受最近的吸引点吸引
                }
                // Compares this character's hp with an estimate of light damage taken on the way
                // to the tent, plus 15 spare.
                if (GameStatus.player[enemyId + 1].hp <= Vector2.Distance(GameStatus.tentPosition[i - 1], GameStatus.player[enemyId + 1].position) / 1.5f * 2 * StageInfo.lightDamage + 15)
                {//此处电脑会权衡优先保命（此时玩家是纯肉+与玩家1有吸引的点之间的距离较近时优先控怪会撑死）还是优先控怪
                    dis = 999;//概率设为999优先去控怪
                    fangan.Add(new AIMovement(GameStatus.tentPosition[i - 1], dis));
                }
                else
                {
                    // Safety score from hp against eight times lightDamage: lightDamage 1 and hp
                    // 40 give 100 - round(20) = 80.
                    dis = 100 - Mathf.RoundToInt(8f * StageInfo.lightDamage / GameStatus.player[enemyId + 1].hp * 100);//与最近吸引点的距离超过路线1会撑死，安心
                    lastDis = dis;//记下安全概率数字为相对数字，便于计算路线2或路线3
                    // The retreat target lies 0.5 from the origin toward the AI's own position.
                    // acos gives the polar angle in 0 to π, and the lower half plane is mirrored
                    // to 2π minus that angle.
                    if (GameStatus.player[enemyId + 1].position.y < 0)//优先向四个角落撤退
                    {
                        angle = 2 * Mathf.PI - Mathf.Acos(GameStatus.player[enemyId + 1].position.x / Vector2.Distance(GameStatus.player[enemyId + 1].position, Vector2.zero));
                    }
                    else
                    {
                        angle = Mathf.Acos(GameStatus.player[enemyId + 1].position.x / Vector2.Distance(GameStatus.player[enemyId + 1].position, Vector2.zero));
                    }
                    fangan.Add(new AIMovement(new Vector2(Mathf.Cos(angle) * 0.5f, Mathf.Sin(angle) * 0.5f), dis));
                    // Tent score is 107 - lastDis - 3.35*distance: lastDis 80 and distance 2 give
                    // round(20.3) = 20, below the retreat's 80.
                    dis = Mathf.RoundToInt(107 - lastDis - Vector2.Distance(GameStatus.tentPosition[i - 1], GameStatus.player[enemyId + 1].position) * 3.35f);
                    fangan.Add(new AIMovement(GameStatus.tentPosition[i - 1], dis));

                    // Wood is offered only while a human stands within 0.5 of the chosen tent.
                    if (Vector2.Distance(GameStatus.tentPosition[i - 1], GameStatus.player[0].position) <= 0.5f || Vector2.Distance(GameStatus.tentPosition[i - 1], GameStatus.player[1].position) <= 0.5f)
                    {
                        if (GameStatus.player[enemyId + 1].woodCollectCount < 3 || GameStatus.player[enemyId + 1].hp == GameStatus.player[enemyId + 1].hpmax)
                        {//木头在没有满3的情况下拾取，或者生命有空位可以放木头为优先选项
                            // Wood outside radius campHP*0.01 scores from a base of 147, wood
                            // inside it from 127; both then lose lastDis and 3.35 per unit of
                            // distance. With lastDis 80, outside wood 3 away scores round(56.95) =
                            // 57.
                            for (int j = 1; j <= GameStatus.sceneWoodList.Count; j++)
                            {
                                if (Vector2.Distance(GameStatus.sceneWoodList[j - 1].position, new Vector2(0, 0)) >= GameStatus.campHP * 0.01f)//要拾取的木头不能和生命在一起，否则可能会丢火把
                                {
                                    dis = Mathf.RoundToInt(147 - lastDis - Vector2.Distance(GameStatus.sceneWoodList[j - 1].position, GameStatus.player[enemyId + 1].position) * 3.35f);
                                    fangan.Add(new AIMovement(GameStatus.sceneWoodList[j - 1].position, dis));
                                }
                                else//此木头和生命在一起
                                {
                                    dis = Mathf.RoundToInt(127 - lastDis - Vector2.Distance(GameStatus.sceneWoodList[j - 1].position, GameStatus.player[enemyId + 1].position) * 3.35f);
                                    fangan.Add(new AIMovement(GameStatus.sceneWoodList[j - 1].position, dis));
                                }
                            }
                        }
                    }
                }
            }
        }
        else//如果火已经很弱，改变策略
        {
            // Worked case: campHP 300, lightDamage 1, hp 40: 300*0.02 = 6, /1.5 = 4, *2 = 8, /40 =
            // 0.2, so the score is 100 - 20 = 80.
            dis = 100 - Mathf.RoundToInt(GameStatus.campHP * 0.02f / 1.5f * 2 * StageInfo.lightDamage / GameStatus.player[enemyId + 1].hp * 100);//剩余时间约为火把距离除以速度（（20-campHP/100）*0.01）除以1.5再乘以外圈区域2（1.5是x^2+y^2增长系数），少于剩余时间就是就与三条路线的关系
            lastDis = dis;
            if (GameStatus.player[enemyId + 1].position.y < 0)
            {
                angle = 2 * Mathf.PI - Mathf.Acos(GameStatus.player[enemyId + 1].position.x / Vector2.Distance(GameStatus.player[enemyId + 1].position, Vector2.zero));
            }
            else
            {
                angle = Mathf.Acos(GameStatus.player[enemyId + 1].position.x / Vector2.Distance(GameStatus.player[enemyId + 1].position, Vector2.zero));
            }
            fangan.Add(new AIMovement(new Vector2(Mathf.Cos(angle) * 0.5f, Mathf.Sin(angle) * 0.5f), dis));
            // Here only wood outside radius campHP*0.01 is offered, scored 107 - lastDis -
            // 3.35*distance.
            for (int j = 1; j <= GameStatus.sceneWoodList.Count; j++)
            {
                if (Vector2.Distance(GameStatus.sceneWoodList[j - 1].position, new Vector2(0, 0)) >= GameStatus.campHP * 0.01f)//优先去四个角落或靠近玩家的边收集木头拿回生命维持火在安全位置
                {
                    dis = Mathf.RoundToInt(107 - lastDis - Vector2.Distance(GameStatus.sceneWoodList[j - 1].position, GameStatus.player[enemyId + 1].position) * 3.35f);
                    fangan.Add(new AIMovement(GameStatus.sceneWoodList[j - 1].position, dis));
                }
            }
        }

        // Linear scan for the highest score. Strict > keeps the first of equal scores, so an
        // earlier chase beats a later candidate of the same value.
        for (int i = 2; i <= fangan.Count; i++)
        {
            if (fangan[i - 1].probability > fangan[index - 1].probability)//拣选得到概率更高的路线i
            {
                index = i;
            }
        }
        return fangan[index - 1];
    }
}

/// <summary>
/// A candidate target paired with the integer score that getBestAIMovement ranks by. Scores are not
/// limited to 0 to 100, as the 999 entries show.
/// </summary>
public struct AIMovement
{
    public Vector2 destination;
    public int probability;
    public AIMovement(Vector2 des1, int prob1)
    {
        destination = des1;
        probability = prob1;
    }
}
