-- A few rows of test data for a traffic database made from src/traffic_schema.sql.
INSERT INTO bus_info VALUES (1, '150', 11, '도봉산', '석수역', '04:00', '23:00', '200분', '8분', 3);
INSERT INTO bus_info VALUES (2, '1711', 12, '국민대', '공덕동', '04:30', '22:30', '110분', '10분', 2);
INSERT INTO bus_info VALUES (3, '9401', 14, '구미동', '서울역', '05:30', '23:30', '90분', '15분', 2);
INSERT INTO bus_info VALUES (4, '7000', 13, '차고지', '차고지', '06:00', '22:00', '60분', '30분', 0);
INSERT INTO station_list VALUES (1, '150', 1, 309930, 552070, '시청앞');
INSERT INTO station_list VALUES (1, '150', 2, 309658, 551338, '숭례문');
INSERT INTO station_list VALUES (1, '150', 3, 309254, 550778, '서울역');
INSERT INTO station_list VALUES (2, '1711', 1, 309930, 552070, '시청앞');
INSERT INTO station_list VALUES (2, '1711', 2, 309827, 553125, '광화문');
INSERT INTO station_list VALUES (3, '9401', 1, 309254, 550778, '서울역');
INSERT INTO station_list VALUES (3, '9401', 2, 309658, 551338, '숭례문');
INSERT INTO bus_station_info VALUES (1, '시청앞', 309930, 552070);
INSERT INTO bus_station_info VALUES (2, '숭례문', 309658, 551338);
INSERT INTO bus_station_info VALUES (3, '서울역', 309254, 550778);
INSERT INTO bus_station_info VALUES (4, '광화문', 309827, 553125);
INSERT INTO bus_station_info VALUES (5, '남대문시장', 309500, 551500);
INSERT INTO subway_line VALUES (1, '1호선', 10);
INSERT INTO subway_line VALUES (2, '2호선', 51);
INSERT INTO subway_station VALUES (101, 150, 1, '시청', 309845, 552012, 1, 1, 1, 1,
    '중구 태평로1가', '02-000-0101', '섬식', '4개', '있음', '3-2', '가능', '있음');
INSERT INTO subway_station VALUES (102, 151, 1, '종각', 310352, 552521, 0, 0, 1, 0,
    '종로구 종로1가', '02-000-0102', '섬식', '6개', '있음', '5-1', '불가', '있음');
INSERT INTO subway_station VALUES (201, 201, 2, '시청', 309890, 552100, 1, 0, 0, 0,
    '중구 태평로1가', '02-000-0201', '상대식', '12개', '있음', '7-1', '불가', '없음');
INSERT INTO subway_exchange VALUES (101, '2호선 성수방면', '1-1');
INSERT INTO gateway_info VALUES (101, 1, '서울시청|덕수궁|');
INSERT INTO gateway_info VALUES (201, 5, '서울광장|');
INSERT INTO subway_time VALUES (101, '서울역방면', 1, '05:30_서울역|05:40_서울역|');
INSERT INTO subway_time VALUES (102, '청량리방면', 0, '00:30_청량리|');
INSERT INTO gateway_traffic VALUES (101, 1, '시청앞', '1_150|2_1711|');
